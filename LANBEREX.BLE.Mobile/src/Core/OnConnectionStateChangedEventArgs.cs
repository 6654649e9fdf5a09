/*
 * Event data carrying the peripheral status for a connection state change, set once at
 * construction.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class OnConnectionStateChangedEventArgs : EventArgs
    {
        public PeripheralStatus Status { get; }

        public OnConnectionStateChangedEventArgs(PeripheralStatus status)
        {
            Status = status;
        }
    }
}
