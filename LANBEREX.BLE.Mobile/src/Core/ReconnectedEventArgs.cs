/*
 * Event data that carries a single device reference in its Device field.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class ReconnectedEventArgs : EventArgs
    {
        public IBLEDevice Device;
    }
}
