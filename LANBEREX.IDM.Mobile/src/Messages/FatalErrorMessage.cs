/*
 * Wraps a single FatalError value in a settable property and does nothing else.
 */
using LANBEREX.IDM.Mobile.Model.System;

namespace LANBEREX.IDM.Mobile.Messages
{
    public class FatalErrorMessage
    {
        public FatalError Error { get; set; }
    }
}
