/*
 * Checks the BLE core pieces around the meters: scanning and reconnect handling in
 * BGMDeviceManager against a fake IBluetoothManager, which devices DeviceManager still offers once
 * connected, and BLEQueue's ordering, timeouts and draining. The fake manager raises its discovery
 * events synchronously inside BeginScan, so every discovery has reached the manager before
 * BeginScan returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices.BGM;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.BLE.Mobile.Integration.Model;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Pelnoro.Tests.BLE
{
    public class BleCoreTests
    {
        /// <summary>
        /// The platform's Bluetooth manager: a scan reports the given peripherals.
        /// </summary>
        class FakeBluetoothManager : IBluetoothManager
        {
            /// <summary>
            /// These are the peripherals each BeginScan reports; of the events below, only
            /// PeripheralDiscoveredEvent is ever raised by this fake.
            /// </summary>
            public List<IBLEPeripheral> InRange = new List<IBLEPeripheral>();
            public BLEScanConfig ScanConfig { get; private set; }
            public bool IsScanning { get; private set; }
            public bool IsBTAdapterEnabled => true;

            public event EventHandler<DeviceBondStateChangedEventArgs> DeviceBondingStateChangedEvent;
            public event EventHandler<BluetoothEnabledStateArgs> EnabledStateChangedEvent;
            public event EventHandler<BluetoothScanningStateArgs> ScanningStateChangedEvent;
            public event EventHandler<BluetoothPeripheralDiscoveredEventArgs> PeripheralDiscoveredEvent;
            public event EventHandler<BluetoothPeripheralReconnectedEventArgs> PeripheralReconnectedEvent;
            public event EventHandler EnableServicesExecutedEvent;

            public void BeginScan(BLEScanConfig config)
            {
                // The config is kept so a test can check the filter the manager scanned with.
                ScanConfig = config;
                IsScanning = true;
                // a meter advertises more than once during a scan
                foreach (var peripheral in InRange.Concat(InRange))
                {
                    PeripheralDiscoveredEvent?.Invoke(this, new BluetoothPeripheralDiscoveredEventArgs { Peripheral = peripheral, Data = new BLEAdvertisementData() });
                }
            }

            public void StopScan() => IsScanning = false;
            public Task<bool> EnableServices() => Task.FromResult(true);
            public void ShowSystemSettings() { }
            public BLEPairedType IsPaired(string identifier) => BLEPairedType.NotPaired;
            public void CancelReconnect(string identifier) { }
            public void Rescan() { }
            public Task<bool> NativeRemoveBond(IBLEDevice device) => Task.FromResult(true);
            public void Dispose() { }
        }

        class ShortScanBgmManager : BGMDeviceManager
        {
            /// <summary>
            /// Passes null for the base's other three dependencies, then sets ScanInterval to 200
            /// on the ScanConfig the base built.
            /// </summary>
            public ShortScanBgmManager(IBluetoothManager bleManager) : base(bleManager, null, null, null)
            {
                ScanConfig.ScanInterval = 200;
            }
        }

        [Fact]
        public void AScanFindsEachMeterInRangeOnce()
        {
            var bluetooth = new FakeBluetoothManager();
            bluetooth.InRange.Add(new FakePeripheral { Identifier = "meter-1" });
            bluetooth.InRange.Add(new FakePeripheral { Identifier = "meter-2" });
            var manager = new ShortScanBgmManager(bluetooth);

            var found = manager.ScanForDevices();

            // Each peripheral was discovered twice, yet each appears once, in discovery order, and
            // as a BGMDevice.
            Assert.Equal(new[] { "meter-1", "meter-2" }, found.Select(d => d.OSIdentifier));
            Assert.All(found, d => Assert.IsType<BGMDevice>(d));
            // The scan was filtered to the glucose service UUID, and StopScan has run by the time
            // ScanForDevices returns.
            Assert.Equal(Guid.Parse(BGMDevice.SERVICE_BGM), bluetooth.ScanConfig.Filter.Data.PrimaryServiceUuid);
            Assert.False(bluetooth.IsScanning);
        }

        [Fact]
        public void AMeterLostAgainWhileReconnectingIsReportedAsAnError()
        {
            // The peripheral is still Disconnected when the reconnect event arrives, which the
            // manager reports as a PairingFailed error.
            var peripheral = new FakePeripheral { CurrentStatus = PeripheralStatus.Disconnected };
            // The manager is given the meter whose peripheral is reconnecting.
            var manager = new BGMDeviceManager(new FakeBluetoothManager(), null, null,
                new BGMDevice(peripheral, new BLEAdvertisementData(), new BGMDeviceDocument(), null));
            var errors = new List<BLEException>();
            manager.OnBleManagerErrorEvent += (s, e) => errors.Add(e);

            manager.OnPeripheralReconnected(this, new BluetoothPeripheralReconnectedEventArgs { Peripheral = peripheral });

            Assert.Equal(BleStatus.PairingFailed, errors.Single().Type);
        }

        [Fact]
        public void AConnectedDeviceLeavesTheOfferUnlessItTakesMoreConnections()
        {
            var manager = new DeviceManager();
            var meter = new DeviceModel { Name = "Guide", Manufacturer = "Accu-Chek", Category = DeviceCategory.BloodGlucoseMeter };
            var app = new DeviceModel { Name = "Fit", Manufacturer = "Google", Category = DeviceCategory.App, SupportsMultipleConnections = true };
            manager.RegisterModel(meter);
            manager.RegisterModel(app);

            // This is a new object with the meter's name, manufacturer and category plus an
            // identifier; IsConnected(meter) holds although meter itself was never registered as
            // connected.
            manager.RegisterConnectedDevice(new DeviceModel { Name = "Guide", Manufacturer = "Accu-Chek", Category = DeviceCategory.BloodGlucoseMeter, Identifier = "AA:BB" });
            manager.RegisterConnectedDevice(app);

            Assert.True(manager.IsConnected(meter));
            // The meter's category drops out of the offer, while the app's stays because
            // SupportsMultipleConnections is set.
            Assert.Equal(new[] { DeviceCategory.App }, manager.AvailableCategories());
            Assert.Empty(manager.AvailableDevicesByCategory(DeviceCategory.BloodGlucoseMeter));
        }

        [Fact]
        public async Task TheQueueRunsActionsInOrderAndTimesOutASlowOne()
        {
            using var queue = new BLEQueue(NullLogger.Instance);
            var order = new List<int>();
            using var release = new ManualResetEventSlim();

            // The slow action blocks until release is set, so its 50 ms timeout expires while it
            // is still running.
            var slow = queue.Schedule(() => { release.Wait(); order.Add(1); }, 50);
            var next = queue.Schedule(() => order.Add(2), 1000);

            // The queue moves on after the timeout: next runs and finishes while slow is still
            // blocked, so 2 is added before 1.
            await Assert.ThrowsAsync<TimeoutException>(() => slow);
            await next;
            // Only now is slow released; order.First() is 2 whether or not slow has added 1 yet.
            release.Set();
            Assert.Equal(2, order.First());
        }

        [Fact]
        public async Task AnItemStillWaitingWhenTheQueueIsDrainedIsCancelled()
        {
            using var queue = new BLEQueue(NullLogger.Instance);
            using var started = new ManualResetEventSlim();
            using var release = new ManualResetEventSlim();
            var running = queue.Schedule(() => { started.Set(); release.Wait(); }, 5000);
            // Waiting for started ensures the first item is running, not queued, when the second
            // one is scheduled.
            started.Wait(5000);
            var waiting = queue.Schedule(() => { }, 1000);

            // Draining cancels the item still queued, while the running one finishes once it is
            // released.
            queue.DrainQueue();
            release.Set();

            await running;
            // The waiting item must end cancelled; WaitAsync keeps a stuck item from hanging the
            // run.
            await Assert.ThrowsAsync<TaskCanceledException>(() => waiting.WaitAsync(TimeSpan.FromSeconds(5)));
        }
    }
}
