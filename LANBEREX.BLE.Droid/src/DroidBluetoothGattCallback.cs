/*
 * Turns Android's GATT callbacks into .NET events, one for each kind of result: characteristic
 * read, write and change, descriptor read and write, service discovery and connection-state
 * change. Each of these overrides logs or tracks where it chooses to, calls the base
 * implementation, wraps its arguments in an event-args object and raises the matching event
 * through CheckError. An exception thrown by a subscriber therefore does not leave the callback.
 * RSSI reads and reliable-write completion raise no event. Id only tags instances in log output.
 */
using Android.Bluetooth;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Util;
using System;
namespace LANBEREX.BLE.Droid
{
    public class DroidBluetoothGattCallback : BluetoothGattCallback
    {
        /// <summary>
        /// Set by the parameterless constructor to a random value from 1 to 9999. Two instances can
        /// draw the same value, so it only helps tell callbacks apart in logs.
        /// </summary>
        public int Id;
        public event EventHandler<DroidCharacteristicReadEventArgs> CharacteristicReadEvent;
        public event EventHandler<DroidCharacteristicWriteEventArgs> CharacteristicWriteEvent;
        public event EventHandler<DroidDescriptorReadEventArgs> DescriptorReadEvent;
        public event EventHandler<DroidDescriptorWriteEventArgs> DescriptorWriteEvent;
        public event EventHandler<DroidCharacteristicChanagedEventArgs> CharacteristicChangedEvent;
        public event EventHandler<DroidServicesDiscoveredEventArgs> ServicesDiscoveredEvent;
        public event EventHandler<DroidConnectionStateChangedEventArgs> ConnectionStateChangedEvent;
        Random rand = new Random();

        public DroidBluetoothGattCallback()
        {
            Id = rand.Next(1, 10000);
            BleLogger.Debug($"DroidBluetoothGattCallback constructed with Id: {Id}");
        }

        /// <summary>
        /// Constructor with a JNI handle and ownership flag, the shape the .NET Android runtime
        /// uses when it wraps an existing Java object; Id stays 0 here and nothing is logged.
        /// </summary>
        public DroidBluetoothGattCallback(IntPtr ptr, Android.Runtime.JniHandleOwnership ownership)
        {

        }

        /// <summary>
        /// The event is raised whatever the status, so subscribers must check the status in the
        /// event args before trusting the characteristic's value.
        /// </summary>
        public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            if (status != GattStatus.Success)
            {
                TrackError(status, "OnCharacteristicRead", characteristic.Uuid.ToString(), "");
            }
            base.OnCharacteristicRead(gatt, characteristic, status);
            var eventArgs = new DroidCharacteristicReadEventArgs(gatt, characteristic, status);
            CheckError("OnCharacteristicRead", delegate
            {
                CharacteristicReadEvent?.Invoke(this, eventArgs);
            });
        }

        /// <summary>
        /// As with reads, a failed write is tracked and still forwarded, so the status in the args
        /// is the only sign of failure for subscribers.
        /// </summary>
        public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            BleLogger.Debug($"DroidBluetoothGattCallback | OnCharacteristicWrite Id: {Id}");
            if (status != GattStatus.Success)
            {
                TrackError(status, "OnCharacteristicWrite", characteristic.Uuid.ToString(), "");
            }

            base.OnCharacteristicWrite(gatt, characteristic, status);
            var eventArgs = new DroidCharacteristicWriteEventArgs(gatt, characteristic, status);
            CheckError("OnCharacteristicWrite", delegate
            {
                CharacteristicWriteEvent?.Invoke(this, eventArgs);
            });
        }

        /// <summary>
        /// Raised on failure too; subscribers decide from the status in the args whether the gatt's
        /// services can be used.
        /// </summary>
        public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
            BleLogger.Debug($"DroidBluetoothGattCallback | OnServicesDiscovered Id: {Id}");
            if (status != GattStatus.Success)
            {
                TrackError(status, "OnServicesDiscovered", "", "");

            }
            base.OnServicesDiscovered(gatt, status);
            var eventArgs = new DroidServicesDiscoveredEventArgs(gatt, status);
            CheckError("ServicesDiscoveredEvent", delegate
            {
                ServicesDiscoveredEvent?.Invoke(this, eventArgs);
            });
        }

        /// <summary>
        /// Only defers to the base implementation; the RSSI value reaches no event of this class.
        /// </summary>
        public override void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
        {
            base.OnReadRemoteRssi(gatt, rssi, status);
        }

        /// <summary>
        /// A failed status is tracked, but no event is raised, so nothing outside learns of
        /// reliable-write completion through this class.
        /// </summary>
        public override void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status)
        {
            if (status != GattStatus.Success)
            {
                TrackError(status, "OnReliableWriteCompleted", "", "");
            }
            base.OnReliableWriteCompleted(gatt, status);
        }

        /// <summary>
        /// Callback triggered as a result of a remote characteristic notification.
        /// </summary>
        /// <param name="gatt">GATT client the characteristic is associated</param>
        /// <param name="characteristic">Characteristic that has been updated as a result of a remote notification event.</param>
        public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            // Notifications carry no status, so nothing is tracked and every change is forwarded.
            BleLogger.Debug($"DroidBluetoothGattCallback | OnCharacteristicChanged Id: {Id}");
            base.OnCharacteristicChanged(gatt, characteristic);
            var eventArgs = new DroidCharacteristicChanagedEventArgs(gatt, characteristic);
            CheckError("OnCharacteristicChanged", delegate
            {
                CharacteristicChangedEvent?.Invoke(this, eventArgs);
            });
        }


        /// <summary>
        /// A non-success status is tracked with the new state's name as extra detail, and the event
        /// still fires, so an error disconnect reaches subscribers as a normal state change
        /// carrying that status.
        /// </summary>
        public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            BleLogger.Debug($"{this} {DbgUtil.Now(false)} :: OnConnectionStateChange Id: {Id}: {newState} Status: {status}");
            if (status != GattStatus.Success)
            {
                TrackError(status, "OnConnectionStateChange", "", newState.ToString());
            }
            base.OnConnectionStateChange(gatt, status, newState);
            var eventArgs = new DroidConnectionStateChangedEventArgs(gatt, status, newState);
            CheckError("OnConnectionStateChange", delegate
            {
                ConnectionStateChangedEvent?.Invoke(this, eventArgs);
            });
        }

        /// <summary>
        /// On failure the UUID passed on is the parent characteristic's, not the descriptor's own.
        /// </summary>
        public override void OnDescriptorRead(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
            if (status != GattStatus.Success)
            {
                // Descriptor reads are tracked on failure.
                TrackError(status, "OnDescriptorRead", descriptor.Characteristic.Uuid.ToString(), "");
            }

            base.OnDescriptorRead(gatt, descriptor, status);
            var eventArgs = new DroidDescriptorReadEventArgs(gatt, descriptor, status);
            CheckError("OnDescriptorRead", delegate
            {
                DescriptorReadEvent?.Invoke(this, eventArgs);
            });
        }
        /// <summary>
        /// Unlike the other result callbacks, the status is not checked here; every write result
        /// goes straight to subscribers.
        /// </summary>
        public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
            BleLogger.Debug($"DroidBluetoothGattCallback | OnDescriptorWrite Id: {Id}");
            base.OnDescriptorWrite(gatt, descriptor, status);
            var eventArgs = new DroidDescriptorWriteEventArgs(gatt, descriptor, status);
            CheckError("OnDescriptorWrite", delegate
            {
                DescriptorWriteEvent?.Invoke(this, eventArgs);
            });
        }


        /// <summary>
        /// Runs one event invocation and discards any exception. If one of several subscribers
        /// throws, the handlers after it in that event's invocation list are skipped. The name
        /// argument is not used.
        /// </summary>
        private void CheckError(string name, Action action)
        {
            try
            {
                action.Invoke();
            }
            catch(Exception)
            {
            }
        }
        private void TrackError(GattStatus status, string name, string uuid, string newstate)
        {
        }
    }
}
