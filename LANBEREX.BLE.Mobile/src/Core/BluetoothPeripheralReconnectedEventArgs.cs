/*
 * Event data naming the peripheral that reconnected, in a public field.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BluetoothPeripheralReconnectedEventArgs : EventArgs
    {
        public IBLEPeripheral Peripheral;
    }
}
