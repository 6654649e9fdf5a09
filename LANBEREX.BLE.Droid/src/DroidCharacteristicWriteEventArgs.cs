/*
 * Read-only record of a characteristic write outcome: the connection, the characteristic and its
 * GattStatus, fixed at construction.
 */
using Android.Bluetooth;
using System;

namespace LANBEREX.BLE.Droid
{
    public class DroidCharacteristicWriteEventArgs : EventArgs
    {
        public BluetoothGatt Gatt { get; }
        public BluetoothGattCharacteristic Characteristic { get; }
        public GattStatus Status { get; }

        /// <summary>
        /// Arguments are stored unchecked, so a consumer should test Status before treating the
        /// write as done.
        /// </summary>
        public DroidCharacteristicWriteEventArgs(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            Gatt = gatt;
            Characteristic = characteristic;
            Status = status;
        }
    }
}
