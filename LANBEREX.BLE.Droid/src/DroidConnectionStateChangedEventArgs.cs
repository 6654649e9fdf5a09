/*
 * Read-only record of a connection change: the connection, the GattStatus of the operation, and
 * the new ProfileState, such as Connected or Disconnected.
 */
using Android.Bluetooth;
using System;

namespace LANBEREX.BLE.Droid
{
    public class DroidConnectionStateChangedEventArgs : EventArgs
    {
        public BluetoothGatt Gatt { get; }
        public GattStatus Status { get; }
        public ProfileState NewState { get; }

        public DroidConnectionStateChangedEventArgs(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            Gatt = gatt;
            Status = status;
            NewState = newState;
        }
    }
}
