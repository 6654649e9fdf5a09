/*
 * Relays Android GATT callbacks as .NET events: each override logs the call, then raises the
 * matching event with its gatt, characteristic or descriptor and status packed into an args
 * object. DroidBluetoothPeripheral keeps its connection-state and characteristic-changed handlers
 * subscribed until Dispose, and attaches its read, write, descriptor-write and service-discovery
 * handlers just before each request, detaching them once that operation finishes.
 */
using System;
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;
using LANBEREX.BLE.Mobile.Helpers;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Util;

namespace LANBEREX.BLE.Droid
{
    /// <summary>
    /// Subclassed so an instance can be passed to BluetoothDevice.ConnectGatt, which is how the
    /// peripheral routes the stack's callbacks here.
    /// </summary>
    public class DroidBluetoothGattCallback : BluetoothGattCallback
    {
        public event EventHandler<DroidServicesDiscoveredEventArgs> ServicesDiscoveredEvent;
        public event EventHandler<DroidConnectionStateChangedEventArgs> ConnectionStateChangedEvent;

        public event EventHandler<DroidCharacteristicChanagedEventArgs> CharacteristicChangedEvent;
        public event EventHandler<DroidCharacteristicReadEventArgs> CharacteristicReadEvent;
        public event EventHandler<DroidCharacteristicWriteEventArgs> CharacteristicWriteEvent;

        public event EventHandler<DroidDescriptorReadEventArgs> DescriptorReadEvent;
        public event EventHandler<DroidDescriptorWriteEventArgs> DescriptorWriteEvent;

        public DroidBluetoothGattCallback()
        {

        }

        /// <summary>
        /// The peripheral reads these values together: Success with Connected completes Connect,
        /// Success with Disconnected completes Disconnect, and any other status goes to its error
        /// handling.
        /// </summary>
        public override void OnConnectionStateChange(BluetoothGatt gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] ProfileState newState)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: OnConnectionStateChange {newState}", nameof(OnConnectionStateChange), "/Users/runner/work/1/s/LANBEREX.BLE.Droid/DroidBluetoothCallbacks.cs", 47);

            ConnectionStateChangedEvent.Raise(this, new DroidConnectionStateChangedEventArgs(gatt, status, newState));
        }

        /// <summary>
        /// The peripheral only listens while DiscoverServices is pending; on a non-Success status
        /// it disconnects instead of completing the discovery.
        /// </summary>
        public override void OnServicesDiscovered(BluetoothGatt gatt, [GeneratedEnum] GattStatus status)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: OnServicesDiscovered {status}", nameof(OnServicesDiscovered), "/Users/runner/work/1/s/LANBEREX.BLE.Droid/DroidBluetoothCallbacks.cs", 55);

            ServicesDiscoveredEvent.Raise(this, new DroidServicesDiscoveredEventArgs(gatt, status));
        }

        /// <summary>
        /// Raised for notifications and indications and carries no status; both the logged value
        /// and the value the peripheral forwards are read from the characteristic object with
        /// GetValue.
        /// </summary>
        public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            // Returning the wrong value: https://stackoverflow.com/questions/52074244/android-does-not-return-correct-byte-array-of-bluetoothgattchracteristic
            // This is already fixed in Release 269: https://forums.xamarin.com/discussion/140563/new-release-269-was-published-for-android-bindings-that-contains-fix-for-byte-array-return-value-mapping
            BleLogger.Debug($"{DbgUtil.Now()} :: OnCharacteristicChanged {characteristic.GetValue().ToDebugString()}", nameof(OnCharacteristicChanged), "/Users/runner/work/1/s/LANBEREX.BLE.Droid/DroidBluetoothCallbacks.cs", 65);

            CharacteristicChangedEvent.Raise(this, new DroidCharacteristicChanagedEventArgs(characteristic));
        }

        /// <summary>
        /// The read value is not copied into the args; the peripheral takes it from the
        /// characteristic with GetValue when it completes the pending read.
        /// </summary>
        public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: OnCharacteristicRead {characteristic.GetValue().ToDebugString()}", nameof(OnCharacteristicRead), "/Users/runner/work/1/s/LANBEREX.BLE.Droid/DroidBluetoothCallbacks.cs", 75);

            CharacteristicReadEvent.Raise(this, new DroidCharacteristicReadEventArgs(characteristic, status));
        }

        /// <summary>
        /// The logged value is whatever the characteristic holds when this runs; the peripheral
        /// uses only the status.
        /// </summary>
        public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: OnCharacteristicWrite {characteristic.GetValue().ToDebugString()}", nameof(OnCharacteristicWrite), "/Users/runner/work/1/s/LANBEREX.BLE.Droid/DroidBluetoothCallbacks.cs", 85);

            CharacteristicWriteEvent.Raise(this, new DroidCharacteristicWriteEventArgs(characteristic, status));
        }

        public override void OnDescriptorRead(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: OnDescriptorRead", nameof(OnDescriptorRead), "/Users/runner/work/1/s/LANBEREX.BLE.Droid/DroidBluetoothCallbacks.cs", 94);

            DescriptorReadEvent.Raise(this, new DroidDescriptorReadEventArgs(descriptor, status));
        }

        /// <summary>
        /// RegisterForNotifications and DeregisterNotification both complete on this single event,
        /// each unsubscribing its handler on the first call.
        /// </summary>
        public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: OnDescriptorWrite", nameof(OnDescriptorWrite), "/Users/runner/work/1/s/LANBEREX.BLE.Droid/DroidBluetoothCallbacks.cs", 102);

            DescriptorWriteEvent.Raise(this, new DroidDescriptorWriteEventArgs(descriptor, status));
        }
    }
}
