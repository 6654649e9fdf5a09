/*
 * Event data matching OnCharacteristicChangedEventArgs but holding an INativeBLEPeripheral. The
 * byte array is stored as given, not copied.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class OnNativeCharacteristicChangedEventArgs : EventArgs
    {
        public INativeBLEPeripheral Peripheral { get; }

        public Guid Uuid { get; }

        public byte[] Value { get; }

        public OnNativeCharacteristicChangedEventArgs(INativeBLEPeripheral peripheral, Guid uuid, byte[] value)
        {
            Peripheral = peripheral;
            Uuid = uuid;
            Value = value;
        }
    }
}
