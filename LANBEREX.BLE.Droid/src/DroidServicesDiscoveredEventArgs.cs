/*
 * Holds a service-discovery result: the connection and its GattStatus only; discovered services
 * are not copied and stay on Gatt.
 */
using Android.Bluetooth;
using System;

namespace LANBEREX.BLE.Droid
{
    public class DroidServicesDiscoveredEventArgs : EventArgs
    {
        public BluetoothGatt Gatt { get; }
        public GattStatus Status { get; }

        public DroidServicesDiscoveredEventArgs(BluetoothGatt gatt, GattStatus status)
        {
            Gatt = gatt;
            Status = status;
        }
    }
}
