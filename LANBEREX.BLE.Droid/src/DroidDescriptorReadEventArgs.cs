using Android.Bluetooth;
using System;

namespace LANBEREX.BLE.Droid
{
    /// <summary>
    /// Carries a descriptor read result. Check Status before relying on the descriptor's value.
    /// </summary>
    public class DroidDescriptorReadEventArgs : EventArgs
    {
        public BluetoothGatt Gatt { get; }
        public BluetoothGattDescriptor Descriptor { get; }
        public GattStatus Status { get; }

        public DroidDescriptorReadEventArgs(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
            Gatt = gatt;
            Descriptor = descriptor;
            Status = status;
        }
    }
}
