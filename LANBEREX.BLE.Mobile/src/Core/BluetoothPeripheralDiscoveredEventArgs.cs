/*
 * Event data pairing a discovered peripheral with its advertisement data.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BluetoothPeripheralDiscoveredEventArgs : EventArgs
    {
        public BLEAdvertisementData Data;
        public IBLEPeripheral Peripheral;
    }
}
