/*
 * Read-only record of a characteristic read: the connection, the characteristic and its
 * GattStatus, each set once by the constructor.
 */
using Android.Bluetooth;
using System;

namespace LANBEREX.BLE.Droid
{
    public class DroidCharacteristicReadEventArgs : EventArgs
    {
        public BluetoothGatt Gatt { get; }
        public BluetoothGattCharacteristic Characteristic { get; }
        public GattStatus Status { get; }


        /// <summary>
        /// No argument is checked, so Gatt or Characteristic may be null.
        /// </summary>
        public DroidCharacteristicReadEventArgs(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            Gatt = gatt;
            Characteristic = characteristic;
            Status = status;
        }
    }
}
