/*
 * Event data reporting whether Bluetooth is enabled. The parameterless constructor leaves Enabled
 * false.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BluetoothEnabledStateArgs : EventArgs
    {
        public bool Enabled;

        public BluetoothEnabledStateArgs()
        {
        }

        public BluetoothEnabledStateArgs(bool enabled)
        {
            Enabled = enabled;
        }
    }
}
