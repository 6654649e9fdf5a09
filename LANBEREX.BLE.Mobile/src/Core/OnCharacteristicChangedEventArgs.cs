/*
 * Event data for a changed characteristic value: the peripheral, the characteristic UUID and the
 * new bytes. The array is stored as given, not copied.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class OnCharacteristicChangedEventArgs : EventArgs
    {
        public IBLEPeripheral Peripheral { get; }
        public Guid Uuid { get; }
        public byte[] Value { get; }

        public OnCharacteristicChangedEventArgs(IBLEPeripheral peripheral, Guid uuid, byte[] value)
        {
            Peripheral = peripheral;
            Uuid = uuid;
            Value = value;
        }
    }
}
