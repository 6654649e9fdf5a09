/*
 * Drives one insulin delivery device through scanning, connecting, pairing, finalizing and
 * reconnecting, and keeps its blacklist through the door man. DeveloperOptions.UseNewHardware
 * picks a manufacturer-data scan, or a service UUID scan with auto connect. Pair creates a
 * completion source and starts a 30 s watchdog. SetPairCompletionSource completes it with Paired,
 * called from FinalizeConnection on new hardware or OnReconnected on old hardware. Otherwise the
 * watchdog faults it with a timeout, and Pair returns NotPaired. The held _iddDevice is shared
 * state that ConnectToServer and Pair can replace and CreateBleDevice reuses.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using LANBEREX.BLE.Mobile.Configuration;
    using LANBEREX.BLE.Mobile.Core;
    using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
    using LANBEREX.BLE.Mobile.Core.Interfaces;
    using LANBEREX.BLE.Mobile.Core.Services;
    using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
    using LANBEREX.BLE.Mobile.Internal;
    using LANBEREX.BLE.Mobile.Util;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// IDD Device specific device manager class. This will handle anything related to interacting with the peripheral.
    /// </summary>
    public class IDDDeviceManager : BLEDeviceManager
    {
        /// <summary>
        /// Parsed as hexadecimal in Initialize, giving 65535 as the manufacturer id passed to the
        /// scan filter.
        /// </summary>
        private const string SigAssignedID = "FFFF";

        private readonly IBleDeviceDoorMan _bleDeviceDoorMan;
        private IIDDDevice _iddDevice;

        /// <summary>
        /// Created anew on each Pair call and completed by SetPairCompletionSource, by the watchdog
        /// or by the timeout handler in Pair.
        /// </summary>
        private TaskCompletionSource<BLEPairedType> _pairCompletionSource;
        private CancellationTokenSource _timeoutTaskCancellationToken;

        public IDDDeviceManager(IBluetoothManager bleManager, ILocationServicesManager locationServicesManager, IIDDDevice iddDevice, IBleDeviceDoorMan bleDeviceDoorMan)
            : base(bleManager, locationServicesManager)
        {
            _bleDeviceDoorMan = bleDeviceDoorMan;
            _iddDevice = iddDevice;
            // Runs in the constructor so ScanConfig is set before any scan can use it.
            Initialize();
        }

        protected override BLEScanConfig ScanConfig { get; set; }

        public override IBLEDevice BleDevice { get => _iddDevice; protected set => _iddDevice = (IIDDDevice)value; }

        /// <summary>
        /// Milliseconds (30 s) that WaitForReconnection waits before failing an unfinished pairing.
        /// </summary>
        public readonly int DisconnectRadioPowerTimeout = 30000;

        private void Initialize()
        {
            var scanFilter = new BLEScanFilter();
            BLEScanConfig scanConfig;

            if (DeveloperOptions.UseNewHardware)
            {
                /* New Hardware uses Man Data to identify service. Old Hardware uses known Data Service Id instead */
                var mask = new byte[5];
                var featureBytes = new byte[] { 02, 01, 02, 03, 00 };
                // The manufacturer id, feature bytes and mask together identify the device for new
                // hardware.
                scanFilter.SetManufacturingData(Int32.Parse(SigAssignedID, NumberStyles.HexNumber), featureBytes, mask);
            }
            else
            {
                // Auto connect is enabled only on this path, and OnDisconnected relies on it to
                // start reconnecting.
                UseAutoConnect = true;
                scanFilter.SetServiceUUID(Guid.Parse("0000183A-0000-1000-8000-00805f9b34fb")); // this is the IDD Data Service
            }

            scanConfig = new BLEScanConfig(scanFilter);
            ScanConfig = scanConfig;
        }

        // This method serves as a connecting mechanism seperate from preparing the device
        // Here you can add anything that needs to happen before performing operations after connecting to the Device
        public override async Task<bool> ConnectToServer(IBLEDevice device)
        {
            // A different device instance replaces the held one; the old one is disposed and the
            // new one is held for the connect below.
            if (_iddDevice != device)
            {
                _iddDevice?.Dispose();
                _iddDevice = device as IIDDDevice;
            }

            // An already connected device is not connected again, and the call returns false.
            if (!_iddDevice.IsConnected)
            {
                // Removing the handler before adding it keeps repeated calls from subscribing
                // twice.
                _iddDevice.OnConnectionChange -= OnConnectionStateChanged;
                _iddDevice.OnConnectionChange += OnConnectionStateChanged;
                return await _iddDevice.Connect();
            }

            return false;
        }

        public override async Task AddPowerModeChangeListener()
        {
            // Must run before PowerModeChange, which awaits this completion source and uses this
            // token for its timeout. It also sets the InitialPairing state that
            // SetPairCompletionSource checks.
            TimeoutTaskCancellationToken = new CancellationTokenSource();
            ChangePowerModeTaskResult = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _managerState = DeviceManagerState.InitialPairing;
            BleLogger.Debug("BLEDeviceManager: PrepDeviceForPairing");
        }

        public override async Task<bool> PowerModeChange()
        {
            // Watchdog: after 5500 ms, a result still pending is completed with false so the await
            // below can finish.
            _ = Task.Run(() =>
            {
                Task.Delay(5500, TimeoutTaskCancellationToken.Token).Wait();
                if (!ChangePowerModeTaskResult.Task.IsCompleted)
                {
                    ChangePowerModeTaskResult.TrySetResult(false);
                    ChangePowerModeTaskResult.SetException(new TimeoutException($"Timed out waiting for event DroidBluetoothPeripheral.OnConnectionError to be raised"));
                }
            });

            await ChangePowerModeTaskResult.Task;
            TimeoutTaskCancellationToken?.Dispose();
            return ChangePowerModeTaskResult.Task.Result;
        }

        public override async Task<BLEPairedType> Pair(IBLEDevice device)
        {
            try
            {
                if (device == null)
                {
                    throw new ArgumentNullException("Device cannot be Null");
                }

                // RunContinuationsAsynchronously keeps the code after the await from running on
                // the thread that completes the source, such as the watchdog or a connection
                // callback.
                _pairCompletionSource = new TaskCompletionSource<BLEPairedType>(TaskCreationOptions.RunContinuationsAsynchronously);
                _timeoutTaskCancellationToken = new CancellationTokenSource();
                _iddDevice = device as IIDDDevice;
                await base.Pair(_iddDevice);
                BleLogger.Debug("Pair Start Completion Source Timeout");
                // Started only after base.Pair returns, so the 30 s count begins once pairing is
                // under way.
                WaitForReconnection();
                BleLogger.Debug("Pair await _pairCompletionSource.Task");

                // Resumes when SetPairCompletionSource sets Paired, or throws the watchdog's
                // TimeoutException, which the handler below catches.
                await _pairCompletionSource.Task;
                _timeoutTaskCancellationToken?.Dispose();

                BleLogger.Debug($"Pair Result after await {_pairCompletionSource.Task.Result}");

                return _pairCompletionSource.Task.Result;
            }
            catch (BleServiceDiscoveryException se)
            {
                throw se;
            }
            catch (BLEException pe)
            {
                // Any other BLE failure is rethrown as PairingFailed, with the original error
                // type's name as the message.
                throw new BLEException(BleStatus.PairingFailed, pe.Type.ToString());
            }
            catch (TimeoutException te)
            {
                // A timeout is not rethrown: the source is completed with NotPaired and the method
                // falls through to return NotPaired.
                BleLogger.Debug($"Pair timedout {te.InnerException} with Message: {te.Message}");
                _timeoutTaskCancellationToken?.Dispose();
                _pairCompletionSource?.TrySetResult(BLEPairedType.NotPaired);
            }

            return BLEPairedType.NotPaired;
        }

        // For Reconnects Only
        private void WaitForReconnection()
        {
            // Each watchdog keeps its own pairing's completion source, so one left over from an
            // earlier pairing cannot fail a later one. The token is read inside the task, as it
            // may already be disposed when the pairing completed first.
            var pairCompletionSource = _pairCompletionSource;
            _ = Task.Run(() =>
            {
                Task.Delay(DisconnectRadioPowerTimeout, _timeoutTaskCancellationToken.Token).Wait();
                BleLogger.Debug($"Pair Completion Source Timedout with Task Status: {pairCompletionSource.Task.IsCompleted}");
                // While a reconnect is in progress the pairing is left pending rather than failed.
                if (!pairCompletionSource.Task.IsCompleted && !IsReconnecting)
                {
                    pairCompletionSource.TrySetException(new TimeoutException($"Timed out waiting for event _finalizeConnectionCompletionSource to be raised"));
                }
            });
        }

        // For Reconnects Only
        private void SetPairCompletionSource()
        {
            // Acts only once per pairing: moving to ReadyToUse makes later calls from
            // FinalizeConnection or OnReconnected do nothing.
            if (_managerState == DeviceManagerState.InitialPairing)
            {
                _managerState = DeviceManagerState.ReadyToUse;
                _timeoutTaskCancellationToken?.Dispose();
                _pairCompletionSource?.TrySetResult(BLEPairedType.Paired);
            }
        }

        public override async Task<bool> FinalizeConnection()
        {
            // The base preparation runs first, and the time write below happens whether or not it
            // succeeded.
            bool finalized = await base.FinalizeConnection();

            // Writes the current time to the Current Time characteristic on the device
            _iddDevice.CurrentTime?.WriteCurrentTime(DateTimeOffset.Now);

            if (DeveloperOptions.UseNewHardware)
            {
                // New hardware completes pairing at finalization; old hardware does it in
                // OnReconnected instead.
                SetPairCompletionSource();
            }

            // Only invokes the Device is Ready event when it has finished Prepping the Device
            if (finalized)
            {
                _iddDevice.InvokeDeviceReady();
            }

            return finalized;
        }

        public override async Task OnReconnected()
        {
            await base.OnReconnected();
            if (!DeveloperOptions.UseNewHardware)
            {
                SetPairCompletionSource();
            }
        }

        public override void OnDisconnected(object sender, OnConnectionStateChangedEventArgs e)
        {
            // Only auto-connect devices (old hardware) reconnect here, and not while a retry is
            // already running. The base handler runs in every case.
            if (UseAutoConnect && !BleDevice.ConnectionRetryInProgress)
            {
                BeginReconnect(_iddDevice.OSIdentifier);
            }

            base.OnDisconnected(sender, e);
        }

        protected override IBLEDevice CreateBleDevice(BluetoothPeripheralDiscoveredEventArgs peripheralDiscoveredEventArgs)
        {
            if (peripheralDiscoveredEventArgs == null)
            {
                return null;
            }

            // The same held device instance is filled with the discovered peripheral and returned,
            // rather than creating a new one.
            _iddDevice.PopulatePeripheralAndEvents(peripheralDiscoveredEventArgs.Peripheral, peripheralDiscoveredEventArgs.Data);
            return _iddDevice;
        }

        public override bool ApplyDeviceBlacklistRules(string address)
        {
            // An address counts as blacklisted only if the service template enables blacklisting
            // and the door man has it registered.
            return _iddDevice.ServiceTemplate.ApplyBlackListToOldDevices && _bleDeviceDoorMan.IsRegistedToBlacklist(address);
        }

        public override void OnBluetoothEnabledStateChangedEvent(object sender, BluetoothEnabledStateArgs e)
        {
            // When Bluetooth comes back on, a paired device is reconnected unless a retry is
            // already under way.
            if (e.Enabled && _iddDevice.IsPaired && !BleDevice.ConnectionRetryInProgress)
            {
                BeginReconnect(_iddDevice?.OSIdentifier);
            }
        }

        public override bool AddDeviceToBlackList(string address)
        {
            BleLogger.Debug($"{this}: {DbgUtil.Now(false)} AddDeviceToBlackList");

            IList<string> blackLists = _bleDeviceDoorMan.RegisterDeviceToBlackList(address);
            // True only when the returned list holds the address; a null list gives false.
            return blackLists != null && blackLists.Contains(address);
        }
    }
}
