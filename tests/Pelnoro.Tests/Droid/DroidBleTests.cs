/*
 * Drives the app's Android Bluetooth LE code against a simulated glucose meter. The meter is added
 * to the default adapter for each test and removed in Dispose, which also switches the adapter
 * off. The first test goes through the manager: it enables Bluetooth, scans by service, then
 * connects, discovers, reads, subscribes and writes on the peripheral it finds. The other two
 * switch the adapter on directly and build the peripheral over the meter's device. The nested
 * meter fixes the answers: a battery level of 87, an authentication failure on one characteristic
 * and a record notified after one write.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Java.Util;
using LANBEREX.BLE.Droid;
using LANBEREX.BLE.Mobile.Core;
using Xunit;

namespace Pelnoro.Tests.Droid
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own meter and manager, added
    /// in the constructor and removed in Dispose.
    /// </summary>
    public class DroidBleTests : IDisposable
    {
        /// <summary>
        /// Caps every awaited Bluetooth call at ten seconds, so a call that never completes fails
        /// with a timeout instead of hanging the run; the timeouts passed to the calls themselves
        /// are separate from this.
        /// </summary>
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        static readonly Guid GlucoseService = Guid.Parse("00001808-0000-1000-8000-00805f9b34fb");
        static readonly Guid Measurement = Guid.Parse("00002a18-0000-1000-8000-00805f9b34fb");
        static readonly Guid Racp = Guid.Parse("00002a52-0000-1000-8000-00805f9b34fb");
        static readonly Guid BatteryLevel = Guid.Parse("00002a19-0000-1000-8000-00805f9b34fb");
        static readonly Guid Locked = Guid.Parse("00002a08-0000-1000-8000-00805f9b34fb");
        static readonly Guid Cccd = Guid.Parse("00002902-0000-1000-8000-00805f9b34fb");

        readonly SimulatedMeter meter = new SimulatedMeter();
        readonly DroidBLEManager manager = new DroidBLEManager(new LocationServices(), new SettingsNavigation());

        public DroidBleTests()
        {
            BluetoothAdapter.DefaultAdapter.AddPeripheral(meter);
        }

        public void Dispose()
        {
            BluetoothAdapter.DefaultAdapter.RemovePeripheral(meter);
            // The phone's Bluetooth as the stand-in starts it: off.
            BluetoothAdapter.DefaultAdapter.Disable();
        }

        [Fact]
        public async Task ScanConnectDiscoverReadWriteAndNotify()
        {
            var activity = new ForwardingActivity { Manager = manager };
            Xamarin.Essentials.Platform.Init(activity, null);
            // The adapter starts off, so a true from EnableServices shows it was switched on, with
            // the result passed back through the activity given to Xamarin.Essentials above.
            Assert.False(manager.IsBTAdapterEnabled);
            Assert.True(await manager.EnableServices().WaitAsync(Wait));

            var found = new TaskCompletionSource<BluetoothPeripheralDiscoveredEventArgs>();
            // TrySetResult rather than SetResult, because a second report of the meter while
            // scanning would make SetResult throw inside the event handler.
            manager.PeripheralDiscoveredEvent += (s, e) => found.TrySetResult(e);
            var filter = new BLEScanFilter();
            filter.SetServiceUUID(GlucoseService);
            await MainLoop.Run(() => manager.BeginScan(new BLEScanConfig(filter)));
            var discovered = await found.Task.WaitAsync(Wait);
            await MainLoop.Run(() => manager.StopScan());
            Assert.Contains(GlucoseService, discovered.Data.ServiceUuids);
            var peripheral = discovered.Peripheral;
            Assert.Equal(meter.Address, peripheral.Identifier);

            Assert.True(await peripheral.Connect(30000).WaitAsync(Wait));
            Assert.Equal(PeripheralStatus.Connected, peripheral.CurrentStatus);
            // DiscoverServices returns a general event type; the cast exposes the services found,
            // which must include the glucose service with its RACP characteristic.
            var discovery = (BleServiceDiscoveryEvent)await peripheral.DiscoverServices(15000).WaitAsync(Wait);
            Assert.Equal(BleStatus.Success, discovery.Status);
            Assert.Contains(discovery.Services, s => s.UUID == GlucoseService && s.Characteristics.Any(c => c.UUID == Racp));

            var read = (BleReadEvent)await peripheral.ReadCharacteristic(BatteryLevel, 5000).WaitAsync(Wait);
            Assert.Equal(BleStatus.Success, read.Status);
            // 87 is the value the meter's constructor stores in its battery level characteristic.
            Assert.Equal(new byte[] { 87 }, read.Data);

            var notified = new TaskCompletionSource<OnCharacteristicChangedEventArgs>();
            // The meter also indicates on RACP after the write, which raises this same event, so
            // only a measurement change completes the wait.
            peripheral.CharacteristicChanged += (s, e) => { if (e.Uuid == Measurement) notified.TrySetResult(e); };
            Assert.Equal(BleStatus.Success, (await peripheral.RegisterForNotifications(Measurement, Cccd, false, 2000).WaitAsync(Wait)).Status);
            // Only exactly these two bytes written to RACP make the meter notify its record; any
            // other write gets a plain success and no notification.
            Assert.Equal(BleStatus.Success, (await peripheral.WriteCharacteristic(Racp, new byte[] { 0x01, 0x01 }, 5000).WaitAsync(Wait)).Status);
            Assert.Equal(SimulatedMeter.Record, (await notified.Task.WaitAsync(Wait)).Value);

            Assert.Equal(BleStatus.Success, (await peripheral.Disconnect(true).WaitAsync(Wait)).Status);
            Assert.Equal(PeripheralStatus.Disconnected, peripheral.CurrentStatus);
        }

        [Fact]
        public async Task AGattFailureStatusIsReportedAsTheMatchingBleStatus()
        {
            // This test skips the manager: the adapter is switched on directly, and the peripheral
            // is a queueing wrapper round the Android peripheral for the meter's device, with a
            // services store over that same wrapper.
            BluetoothAdapter.DefaultAdapter.Enable();
            var native = new DroidQueueingPeripheral(new DroidBluetoothPeripheral(meter.Device));
            var peripheral = new BLEPeripheral(native, new ServicesStore(native));
            Assert.True(await peripheral.Connect(30000).WaitAsync(Wait));
            await peripheral.DiscoverServices(15000).WaitAsync(Wait);

            var read = await peripheral.ReadCharacteristic(Locked, 5000).WaitAsync(Wait);

            // The meter answers reads of the locked characteristic with
            // InsufficientAuthentication; the peripheral reports that as AuthenticationFailed and
            // keeps the GATT status in Details.
            Assert.Equal(BleStatus.AuthenticationFailed, read.Status);
            Assert.Equal(BleGattStatus.InsufficientAuthentication, read.Details);
            await peripheral.Disconnect(true).WaitAsync(Wait);
        }

        [Fact]
        public async Task AMeterDisconnectedHardConnectsAgain()
        {
            BluetoothAdapter.DefaultAdapter.Enable();
            var native = new DroidQueueingPeripheral(new DroidBluetoothPeripheral(meter.Device));
            var peripheral = new BLEPeripheral(native, new ServicesStore(native));
            // Disconnecting a peripheral that was never connected reports AlreadyInRequestedState
            // rather than failing.
            Assert.Equal(BleStatus.AlreadyInRequestedState, (await peripheral.Disconnect(true).WaitAsync(Wait)).Status);

            // Connect, disconnect, connect: the second connect shows that a hard disconnect leaves
            // the peripheral able to connect again.
            Assert.True(await peripheral.Connect(30000).WaitAsync(Wait));
            await peripheral.Disconnect(true).WaitAsync(Wait);
            Assert.True(await peripheral.Connect(30000).WaitAsync(Wait));

            Assert.Equal(PeripheralStatus.Connected, peripheral.CurrentStatus);
            await peripheral.Disconnect(true).WaitAsync(Wait);
        }

        /// <summary>A glucose meter that answers "report all records" with one record.</summary>
        sealed class SimulatedMeter : SimulatedPeripheral
        {
            public static readonly byte[] Record = { 0x02, 0x01, 0x00, 0xE8, 0x07, 0x05, 0x14, 0x08, 0x1E, 0x00, 0x78, 0xC0 };

            readonly BluetoothGattCharacteristic measurement;
            readonly BluetoothGattCharacteristic racp;

            public SimulatedMeter()
                : base("C0:FF:EE:00:00:01", "Meter", new byte[] { 2, 0x01, 0x06, 3, 0x03, 0x08, 0x18, 6, 0x09, (byte)'M', (byte)'e', (byte)'t', (byte)'e', (byte)'r' })
            {
                // Glucose service: the measurement notifies, RACP takes writes and indicates, and
                // the locked characteristic is read-only; the battery service holds a fixed level
                // of 87.
                var glucose = new BluetoothGattService(Uuid(GlucoseService), GattServiceType.Primary);
                measurement = Characteristic(glucose, Measurement, GattProperty.Notify);
                racp = Characteristic(glucose, Racp, GattProperty.Write | GattProperty.Indicate);
                Characteristic(glucose, Locked, GattProperty.Read);
                var battery = new BluetoothGattService(Uuid(Guid.Parse("0000180f-0000-1000-8000-00805f9b34fb")), GattServiceType.Primary);
                Characteristic(battery, BatteryLevel, GattProperty.Read).SetValue(new byte[] { 87 });
                Services.Add(glucose);
                Services.Add(battery);
            }

            /// <summary>
            /// Java's UUID parses the lowercase hyphenated form that Guid.ToString gives.
            /// </summary>
            static UUID Uuid(Guid guid) => UUID.FromString(guid.ToString());

            static BluetoothGattCharacteristic Characteristic(BluetoothGattService service, Guid uuid, GattProperty properties)
            {
                var characteristic = new BluetoothGattCharacteristic(Uuid(uuid), properties, GattPermission.Read | GattPermission.Write);
                // A notifying or indicating characteristic gets a CCCD descriptor, the one the
                // first test passes to RegisterForNotifications.
                if ((properties & (GattProperty.Notify | GattProperty.Indicate)) != 0)
                    characteristic.AddDescriptor(new BluetoothGattDescriptor(Uuid(Cccd), GattDescriptorPermission.Read | GattDescriptorPermission.Write));
                service.AddCharacteristic(characteristic);
                return characteristic;
            }

            /// <summary>
            /// Compared as strings because the characteristic holds a Java UUID and the constant is
            /// a Guid; both print in lowercase, so the locked characteristic matches.
            /// </summary>
            protected override GattStatus OnRead(BluetoothGattCharacteristic characteristic) =>
                characteristic.Uuid.ToString() == Locked.ToString() ? GattStatus.InsufficientAuthentication : GattStatus.Success;

            protected override GattStatus OnWrite(BluetoothGattCharacteristic characteristic, byte[] value)
            {
                base.OnWrite(characteristic, value);
                // A reference comparison with the RACP characteristic created in the constructor,
                // and the value must be exactly the two bytes 01 01.
                if (characteristic == racp && value.SequenceEqual(new byte[] { 0x01, 0x01 }))
                {
                    // The measurement is sent before the RACP indication.
                    Notify(measurement, Record);
                    Notify(racp, new byte[] { 0x06, 0x00, 0x01, 0x01 });
                }
                return GattStatus.Success;
            }
        }

        /// <summary>Hands the enable-Bluetooth result to the manager, as the app's activity does.</summary>
        sealed class ForwardingActivity : Activity
        {
            public IDroidBLEManager Manager;

            protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) =>
                Manager.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Reports location services on and permission held, and needs neither for BLE; its event
        /// is never raised.
        /// </summary>
        sealed class LocationServices : ILocationServicesManager
        {
            public event EventHandler<LocationServicesEnabledStateArgs> EnabledStateChangedEvent;
            public bool IsEnabled => true;
            public bool RequiresServicesForBle() => false;
            public Task EnableServices() => Task.CompletedTask;
            public bool RequiresPermissionForBle() => false;
            public Task<bool> RequestPermission() => Task.FromResult(true);
            public bool HasPermission() => true;
            public bool CheckIfConfiguredForBle(bool throwExceptionOnFailure) => true;
            public Task<bool> TryToConfigureForBle() => Task.FromResult(true);
        }

        sealed class SettingsNavigation : ISettingsNavigation
        {
            public void NavigateToSettings(SettingsNavigationDestination destination)
            {
            }

            public void ShowSettingsPopup(SettingsNavigationDestination destination, IBLEDialogProviderFactory dialogProviderFactory,
                string title, string message, string okButton, string cancelButton)
            {
            }
        }
    }
}
