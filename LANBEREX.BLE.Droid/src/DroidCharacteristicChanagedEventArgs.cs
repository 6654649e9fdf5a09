/*
 * Holds a BluetoothGatt and the changed characteristic as read-only properties, with no status;
 * arguments are stored unchecked, so either may be null.
 */
using Android.Bluetooth;

namespace LANBEREX.BLE.Droid
{
    public class DroidCharacteristicChanagedEventArgs
    {
        public BluetoothGatt Gatt { get; }
        public BluetoothGattCharacteristic Characteristic { get; }

        public DroidCharacteristicChanagedEventArgs(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            Gatt = gatt;
            Characteristic = characteristic;
        }
    }
}
