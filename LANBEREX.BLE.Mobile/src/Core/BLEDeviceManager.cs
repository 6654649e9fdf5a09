/*
 * Scans for BLE peripherals, turns the results into device objects and runs the connect, pair,
 * reconnect, disconnect and bond-removal steps for one device held in BleDevice. A scan subscribes
 * to discovery events through a per-scan data source, starts the native scan, stops it on a
 * background timer and filters what was read. Pairing and native reconnects both end in MakeReady
 * and then FinalizeConnection. FinalizeConnection sets UseAutoConnect, which BeginReconnect and
 * CancelReconnect need before they act. Native Bluetooth events wired up in the constructor update
 * _managerState or are passed on as this class's own events.
 */
using System;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Util;
using LANBEREX.BLE.Mobile.Util.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Core
{
    public class ConnectionEventArgs : EventArgs
    {
        /// <summary>
        /// Set from BleDevice when DisconnectedEvent is raised.
        /// </summary>
        public IBLEDevice Device;
    }

    /// <summary>
    /// Subclasses supply the device factory, the scan settings and the BleDevice that the pairing
    /// and reconnect paths operate on.
    /// </summary>
    public abstract class BLEDeviceManager : IBLEDeviceManager
    {
        private readonly IBluetoothManager _bleManager;
        private readonly ILocationServicesManager _locationServicesManager;
        /// <summary>
        /// Set to Scanning when a scan starts, to InitialPairing when Pair begins, and back to
        /// ReadyToUse when a scan ends or the native scan state reports it stopped.
        /// </summary>
        protected DeviceManagerState _managerState;

        /// <summary>
        /// Replaced on each ScanForDevices call and disposed when that scan finishes or
        /// StopScanningForDevices runs.
        /// </summary>
        public EventDataSource<BluetoothPeripheralDiscoveredEventArgs> peripheralDataSource;

        // Schedule a Ble Retry
        public static System.Threading.CancellationTokenSource TimeoutTaskCancellationToken;

        // Schedule a Power Mode change
        public static TaskCompletionSource<bool> ChangePowerModeTaskResult;


        /// <summary>
        /// Pair, OnReconnected, FinalizeConnection, BeginReconnect and RemoveBond all use this
        /// property rather than a device passed in, so it must be set before they run.
        /// </summary>
        public abstract IBLEDevice BleDevice { get; protected set; }
        protected abstract BLEScanConfig ScanConfig { get; set; }
        protected abstract IBLEDevice CreateBleDevice(BluetoothPeripheralDiscoveredEventArgs peripheralDiscoveredEventArgs);

        #region Events

        /// <summary>
        /// BeginReconnect sets it even when the adapter is off and no reconnect starts; nothing in
        /// this class clears it.
        /// </summary>
        public string ReconnectIdentifier { get; set; }
        /// <summary>
        /// Set only when a reconnect actually starts; CancelReconnect does nothing while it is null
        /// and clears it when it cancels.
        /// </summary>
        public string DisconnectIdentifier { get; set; }
        public event EventHandler<ConnectionEventArgs> ReconnectedEvent;
        public event EventHandler<ConnectionEventArgs> DisconnectedEvent;
        public event EventHandler<BLEException> OnBleManagerErrorEvent;
        public event EventHandler<bool> RadioStatusEvent;

        public bool IsReconnecting { get; protected set; }
        public bool UseAutoConnect { get; set; }

        /// <summary>
        /// Makes BeginReconnect and CancelReconnect run one at a time, so a cancel cannot
        /// interleave with setting the identifiers and flag.
        /// </summary>
        private readonly object _lockReconnect = new object();

        /// <summary>
        /// Subscribes to reconnect, adapter on/off and scanning-state events from the native
        /// manager before any scan or pairing takes place.
        /// </summary>
        protected BLEDeviceManager(IBluetoothManager bleManager, ILocationServicesManager locationServicesManager)
        {
            _bleManager = bleManager;
            _bleManager.PeripheralReconnectedEvent += OnPeripheralReconnected;
            _bleManager.EnabledStateChangedEvent += OnBluetoothEnabledStateChangedEvent;
            _bleManager.ScanningStateChangedEvent += OnBluetoothScanningStateChangedEvent;
            _locationServicesManager = locationServicesManager;
        }

        public virtual async void OnDeviceBondeStateChangedEvent(object sender, DeviceBondStateChangedEventArgs e)
        {
        }

        /// <summary>
        /// The base class blocks no address; ScanForDevices skips any address for which an override
        /// returns true.
        /// </summary>
        public virtual bool ApplyDeviceBlacklistRules(string deviceAddress) { return false; }

        public virtual bool AddDeviceToBlackList(string address)
        {
            return false;
        }

        #endregion

        #region Fex functionalities

        /// <summary>
        /// Returns true, if the Fex Ble Device created by this manager has been successfully paired
        /// </summary>
        public bool IsPaired
        {
            get
            {
                // Reports false when no device has been created yet.
                if (BleDevice == null)
                {
                    return false;
                }
                else
                {
                    return BleDevice.IsPaired;
                }
            }
        }

        #endregion

        #region Scan

        /// <summary>
        /// Scan for available devices, a delegate handles any discovered devices
        /// </summary>
        public List<IBLEDevice> ScanForDevices()
        {
            // Blocks the caller until the discovery read returns, then returns only new,
            // non-blocked, accepted devices.
            BleLogger.Debug($"{this}: {DbgUtil.Now()} ScanForDevices:");

            // It is possible that the BLE device is already connected to the phone, but this does not reflect in discovereable devices
            if (IsPaired)
            {
                // The device is still paired in the native BLE settings so we cannot proceed with adding it.
                BleLogger.Debug($"{this} ScanForDevices: Device still paired");
                // Thrown before any scan starts, so a device already paired in the OS settings
                // stops discovery entirely.
                throw new BLEException(BleStatus.StillPairedInSettings, "Device still paired");
            }

            // always kill current scan
            if (_bleManager.IsScanning)
            {
                // Stopping a running scan also disposes the previous data source before a new one
                // is created.
                StopScanningForDevices();
            }

            // Create a new Event request manager for DeviceDiscovered events
            peripheralDataSource = new EventDataSource<BluetoothPeripheralDiscoveredEventArgs>("Discover peripherals",
                (handler) => _bleManager.PeripheralDiscoveredEvent += handler,
                handler => _bleManager.PeripheralDiscoveredEvent -= handler);

            // Default ScanConfig
            if (ScanConfig == null)
            {
                // Stored back on the property, so later scans and ReScan reuse it.
                ScanConfig = new BLEScanConfig();
            }

            _managerState = DeviceManagerState.Scanning;
            _bleManager.BeginScan(ScanConfig);

            // Create a Task to stop scanning after the scan interval
            Task.Run(() =>
            {
                // Runs on a pool thread, so the native scan ends after ScanInterval whether or not
                // the read below has finished.
                Task.Delay(ScanConfig.ScanInterval).Wait();
                StopScanningForDevices();
            });

            var discoveredDevices = new List<IBLEDevice>();

            // The read is given 5000 more than the scan interval, so the timed stop falls inside
            // it; with an interval of 10000 the read is given 15000.
            var discoveredPeripherals = peripheralDataSource.ReadAll(ScanConfig.ScanInterval + 5000);
            foreach (var args in discoveredPeripherals)
            {
                if (ApplyDeviceBlacklistRules(args.Peripheral.Identifier)) // fex's requirement to check MAC address instead of SerialNo
                {
                    BleLogger.Debug($"{this} ScanForDevices: Device blacklisted {args.Peripheral.Identifier}");
                    continue;
                }

                // A peripheral reported more than once is turned into a device only the first
                // time, found by asking each device built so far whether it contains it.
                var foundDevice = discoveredDevices.Find(device => device.Contains(args.Peripheral));
                if (foundDevice == null)
                {
                    // With UseNewHardware off, every first sighting is accepted. With it on, the
                    // advertised serial number must contain "EWO" and the advertised mode must not
                    // be Deactivated.
                    if (!DeveloperOptions.UseNewHardware || (args.Data.SerialNo.Contains("EWO") && args.Data.DeviceMode != AdvertisedDeviceModes.Deactivated))
                    {
                        BleLogger.Debug($"{this} ScanForDevices: {DbgUtil.Now()} Add new Device: {args.Peripheral.Identifier}");
                        discoveredDevices.Add(CreateBleDevice(args));
                    }
                }
                else
                {
                    BleLogger.Debug($"{this} ScanForDevices: Device already found {args.Peripheral.Identifier}");
                }
            }

            peripheralDataSource?.Dispose();
            // Marks the manager usable again after the read is done, whatever the timer thread
            // did.
            _managerState = DeviceManagerState.ReadyToUse;

            return discoveredDevices;
        }

        /// <summary>
        /// Each call uses up one attempt. With MaxAttempts 3, calls one and two scan again, and
        /// call three resets Count to 0 without scanning.
        /// </summary>
        void ReScan()
        {
            if (ScanConfig != null)
            {

                ScanConfig.Retry.Count++;
                var count = ScanConfig.Retry.Count;
                BleLogger.Debug($"{this} Rescan count: {count}");


                if (count < ScanConfig.Retry.MaxAttempts)
                {
                    BleLogger.Debug($"{this} Rescan Success");
                    ScanForDevices();
                    return;
                }

                BleLogger.Debug($"{this} Rescan attempts exceeded");
                // reset retry count
                ScanConfig.Retry.Reset();
            }
        }

        /// <summary>
        /// Stop the current scan
        /// </summary>
        public void StopScanningForDevices()
        {
            BleLogger.Debug($"{this}: {DbgUtil.Now()} StopScanningForDevices:");
            _bleManager.StopScan();
            peripheralDataSource?.Dispose();
        }

        #endregion

        #region GATT Functionality

        public BLEPairedType IsBonded(IBLEDevice device)
        {
            // Looks the device up in the native layer by its OS identifier, not by the cached
            // IsPaired flag.
            return _bleManager.IsPaired(device.OSIdentifier);
        }

        public virtual async Task<bool> ConnectToServer(IBLEDevice device)
        {
            try
            {
                BleLogger.Debug($"{this} ConnectToServer");

                // A BLEException from Connect is reported through OnConnectionError and turned
                // into a false result, so callers see only true or false.
                return await device.Connect();
            }
            catch (BLEException e)
            {
                OnConnectionError(e, device);
            }
            return false;
        }

        public virtual void OnConnectionError(BLEException e, IBLEDevice device)
        {
            BleLogger.Debug($"{this}: OnConnectionError: {e.Message}");
        }

        public void DisconnectFromServer(IBLEDevice device = null)
        {
            // Turned off first, so BeginReconnect and CancelReconnect do nothing after a
            // deliberate disconnect until FinalizeConnection turns it on again.
            UseAutoConnect = false;

            if (device != null)
            {
                try
                {
                    device.Disconnect(true);
                    // update ispaired to false since we have just killed the connection
                    device.IsPaired = false;
                }
                catch (Exception e)
                {
                    // log error
                    BleLogger.Error(Logging.Errors.Device.PassedDeviceDisconnectFailure, new Dictionary<string, string>(){
                    {"{device.OSIdentifier}", device.OSIdentifier},
                    }, e);
                }
            }

            else
            {
                try
                {
                    // With no device passed, the stored BleDevice is disconnected, and any
                    // exception is logged rather than thrown.
                    BleDevice?.Disconnect(true);
                    // update ispaired to false since we have just killed the connection
                    BleDevice.IsPaired = false;
                }
                catch (Exception e)
                {
                    // log error
                    BleLogger.Error(Logging.Errors.Device.StoredDeviceDisconnectFailure, new Dictionary<string, string>(){
                    {"{device.OSIdentifier}", BleDevice?.OSIdentifier},
                }, e);
                }
            }
        }

        #endregion

        #region Pairing

        public virtual async Task<BLEPairedType> Pair(IBLEDevice device)
        {
            try
            {
                // we are inpairing process so let's update our state
                _managerState = DeviceManagerState.InitialPairing;

                // wait for connect
                BleLogger.Debug($"BLEDeviceManager.Pair, before Connect");
                // A false result here covers both a refused connection and a BLEException
                // swallowed by ConnectToServer.
                if (await ConnectToServer(device))
                {
                    BleLogger.Debug($"BLEDeviceManager.Pair, after Connect");

                    // initialise the device
                    bool ready = await BleDevice.MakeReady();
                    BleLogger.Debug($"BLEDeviceManager.Pair, after device.MakeReady");

                    // confirm to systems we are fully paired at this point
                    if (ready)
                    {
                        // Only a device that became ready is marked paired and saved; a failed
                        // save also makes the result Failed.
                        ready = await FinalizeConnection();
                    }

                    return ready ? BLEPairedType.Paired : BLEPairedType.Failed;
                }
                else
                {
                    BleLogger.Debug($"BLEDeviceManager.Pair, Unsuccessful");
                    // This exception is caught by the BLEException handler below, so callers
                    // receive it rewrapped, with the status name as its message.
                    throw new BLEException(BleStatus.PairingFailed, $"BLEDeviceManager.Pair | Pairing failed");
                }
            }
            catch (BleServiceDiscoveryException e)
            {
                throw e;
            }
            catch (BLEException e)
            {
                // Any other BLE failure becomes PairingFailed and keeps only the original status
                // name, not its message.
                throw new BLEException(BleStatus.PairingFailed, e.Type.ToString());
            }
        }

        public virtual async Task<bool> FinalizeConnection()
        {
            BleLogger.Debug($"FinalizeConnection");
            
            // Sets the flags before saving, so they stay set even if SaveDeviceDocument returns
            // false.
            BleDevice.IsPaired = true;
            UseAutoConnect = true;

            return await BleDevice.SaveDeviceDocument();
        }

        #endregion

        #region Reconnect and Disconnect

        public void BeginReconnect(string identifier)
        {
            BleLogger.Debug($"BeginReconnect UseAutoConnect: {UseAutoConnect} IsReconnecting: {IsReconnecting}");

            // Checked outside the lock, so two quick calls can both get past this test; the lock
            // only orders the work inside.
            if (UseAutoConnect && !IsReconnecting)
            {
                lock (_lockReconnect)
                {
                    ReconnectIdentifier = identifier;

                    if (_bleManager.IsBTAdapterEnabled)
                    {
                        IsReconnecting = true;
                        ReconnectIdentifier = identifier;
                        DisconnectIdentifier = identifier;

                        // The reconnect is started on the stored BleDevice; the identifier is only
                        // recorded.
                        BleDevice.Reconnect();
                    }
                }
            }
        }

        public void CancelReconnect()
        {
            if (UseAutoConnect)
            {
                lock (_lockReconnect) // use lock so that we cannot cancel while busy establishing
                {
                    if (DisconnectIdentifier != null)
                    {
                        // Checks location services before cancelling, while still holding the
                        // lock.
                        CheckReconnect();

                        string tmpIdentifier = DisconnectIdentifier;
                        // Cleared before the native cancel, so a second CancelReconnect cannot
                        // cancel the same identifier again.
                        DisconnectIdentifier = null;
                        IsReconnecting = false;

                        _bleManager.CancelReconnect(tmpIdentifier);
                    }
                }
            }
        }

        public void CheckReconnect()
        {
            _locationServicesManager.CheckIfConfiguredForBle(true);
        }

        public virtual async Task OnReconnected()
        {
            try
            {
                // Cleared before MakeReady, so a failed reconnect still lets BeginReconnect start
                // a new one.
                IsReconnecting = false;

                if (await BleDevice.MakeReady())
                {
                    await FinalizeConnection();
                }
            }
            catch (BLEException e)
            {
                throw new BLEException(BleStatus.PairingFailed, e.Type.ToString());
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// async void: a BLE failure of OnReconnected is caught here and reported through
        /// OnBleManagerErrorEvent, as whoever raised the event does not observe it.
        /// </summary>
        public virtual async void OnConnectionStateChanged(object sender, OnConnectionStateChangedEventArgs e)
        {
            // Decides by the peripheral's own current status, not by e.Status.
            BleLogger.Debug($"OnConnectionStateChanged:{e.Status} PeripheralStatus: {BleDevice.Peripheral.CurrentStatus}");
            if (BleDevice.Peripheral.CurrentStatus == PeripheralStatus.Disconnected)
            {
                // A connected status is passed on only while a reconnect is pending and the device
                // is not retrying its own connection; otherwise it is ignored.
                OnDisconnected(this, e);
            }
            else if (BleDevice.Peripheral.CurrentStatus == PeripheralStatus.Connected && IsReconnecting == true && !BleDevice.ConnectionRetryInProgress)
            {
                try
                {
                    await OnReconnected();
                }
                catch (BLEException ex)
                {
                    BleLogger.Debug($"{this}: OnConnectionStateChanged: {ex.Message}");
                    OnBleManagerErrorEvent?.Invoke(this, ex);
                }
            }
        }

        public virtual void OnDisconnected(object sender, OnConnectionStateChangedEventArgs e)
        {
            DisconnectedEvent?.Invoke(this, new ConnectionEventArgs() { Device = BleDevice });
        }

        public virtual async void OnPeripheralReconnected(object sender, BluetoothPeripheralReconnectedEventArgs e)
        {
            try
            {
                await OnReconnected();
            }
            catch (BLEException ex)
            {
                BleLogger.Debug($"{this}: OnPeripheralReconnected: {ex.Message}");
                // This is async void, so the error is raised as OnBleManagerErrorEvent instead of
                // being thrown back to the native event source.
                OnBleManagerErrorEvent?.Invoke(this, ex);
            }
        }

        public virtual void OnBluetoothEnabledStateChangedEvent(object sender, BluetoothEnabledStateArgs e)
        {
            RadioStatusEvent?.Invoke(this, e.Enabled);
        }

        public virtual void OnBluetoothScanningStateChangedEvent(object sender, BluetoothScanningStateArgs e)
        {
            if (e.Error != null)
            {
                // A scan error is reported and the manager state is left unchanged.
                OnBleManagerErrorEvent?.Invoke(this, e.Error);
                return;
            }

            if (e.Scanning == false)
            {
                _managerState = DeviceManagerState.ReadyToUse;
                return;
            }
        }

        #endregion

        #region Local Bonding

        public async Task<bool> RemoveBond()
        {
            try
            {
                BleLogger.Debug($"{this}: {DbgUtil.Now()} RemoveBond");


                bool isBondRemoved = false;

                // The native removal is given 5000 ms; past that, WithTimeout's TimeoutException
                // is logged and the result is false.
                await BleTaskHelper.WithTimeout(Task.Run(async () =>
                {
                    // Written from the task, so it is read only after the wait above has
                    // completed.
                    isBondRemoved = await _bleManager.NativeRemoveBond(BleDevice);
                }), TimeSpan.FromMilliseconds(5000));

                return (isBondRemoved);
            }
            catch (TimeoutException ex)
            {
                BleLogger.Error(Logging.Errors.Device.RemoveBondedDeviceFailure,
                  new Dictionary<string, string>(){
                    {"{exception stack}", ex.StackTrace}
                  }, ex);
                return (false);
            }
            catch (Exception ex)
            {
                BleLogger.Error(Logging.Errors.Device.RemoveBondedDeviceFailure,
                  new Dictionary<string, string>(){
                    {"{exception stack}", ex.StackTrace}
                  }, ex);
                return (false);
            }
        }

        #endregion

        #region Power Mode

        /// <summary>
        /// Platforms without power mode changes have nothing to listen to.
        /// </summary>
        public virtual Task AddPowerModeChangeListener()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The base class always reports that no power mode change happened.
        /// </summary>
        public virtual Task<bool> PowerModeChange()
        {
            return Task.FromResult(false);
        }

        #endregion

    }

}
