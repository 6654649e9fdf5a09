/*
 * Read-only record of a descriptor write: the connection, the descriptor and its GattStatus, all
 * fixed by the constructor.
 */
using Android.Bluetooth;
using System;

namespace LANBEREX.BLE.Droid
{
    public class DroidDescriptorWriteEventArgs : EventArgs
    {
        public BluetoothGatt Gatt { get; }
        public BluetoothGattDescriptor Descriptor { get; }
        public GattStatus Status { get; }

        /// <summary>
        /// Arguments are stored as given, with no null check.
        /// </summary>
        public DroidDescriptorWriteEventArgs(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
            Gatt = gatt;
            Descriptor = descriptor;
            Status = status;
        }
    }
}
