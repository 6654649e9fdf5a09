/*
 * Pairs an exception with a caption and message text.
 */
using System;

namespace LANBEREX.IDM.Mobile.Model.System
{
    public class FatalError
    {
        public Exception Exception { get; set; }

        public string Caption { get; set; }

        public string Message { get; set; }
    }
}
