/*
 * Event data holding, in a public field, the list of status flags reported as set.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class IDDStatusStateChangedEventArgs : EventArgs
    {
        public List<IDDStatusStateChangedFlags
        > StateChanged;

    }
}
