/*
 * Android Bluetooth LE manager that runs scans through the platform LE scanner, turns each scan
 * result into a peripheral object with parsed advertisement data, and reports radio, scan and bond
 * changes as events. The instance is itself the ScanCallback, so OnScanResult and OnScanFailed
 * feed PeripheralDiscoveredEvent and ScanningStateChangedEvent, while IsScanning is set by
 * BeginScan and cleared by StopScan or a failed scan. Radio and bond changes arrive through
 * BluetoothStateChanged and DeviceBondStateChanged, which the constructor makes reachable by
 * storing the instance in BluetoothReceiver.DroidManager. EnableServices and NativeRemoveBond each
 * park a TaskCompletionSource that OnActivityResult or DeviceBondStateChanged completes later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Android.Runtime;
using LANBEREX.BLE.Mobile;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Enums;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;
using LANBEREX.BLE.Mobile.Util;
using Java.Lang;
using Java.Util;
using Xamarin.Essentials;
using static Android.Bluetooth.BluetoothAdapter;
using static Android.Bluetooth.LE.BluetoothLeScanner;
using static Android.Bluetooth.LE.ScanCallback;

#nullable enable

namespace LANBEREX.BLE.Droid
{
    public class DroidBLEManager : ScanCallback, IBluetoothManager, IDroidBLEManager
    {
        readonly string TAG = nameof(DroidBLEManager);

        #region CONSTANTS

        /// <summary>
        /// Request code passed to StartActivityForResult by EnableServices; OnActivityResult
        /// ignores any other code, so both sides must use this same value.
        /// </summary>
        public const int EnableBluetoothRadioRequestCode = 1;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Platform handles are replaced as a set by RefreshBluetoothManager before every scan
        /// start, so code that reads them after a radio restart sees fresh objects.
        /// </summary>
        protected BluetoothManager? _manager;
        protected BluetoothAdapter? _adapter;
        protected BluetoothLeScanner? _scanner;

        private string? _reconnectIdentifier;
        private BLEPeripheral? _autoConnectPeripheral;

        protected BuildVersionCodes AndroidVersion = global::Android.OS.Build.VERSION.SdkInt;

        public bool IsScanning { get; protected set; }

        protected ILocationServicesManager? _locationServicesManager;

        private ISettingsNavigation? _settingsNavigation;

        /// <summary>
        /// Last native bond state seen, kept between DeviceBondStateChanged calls so a transition
        /// from Bonded to None can be told apart from other transitions.
        /// </summary>
        private Bond previousNativeState;
        private BondStatus currentCoreBondStatus;
        /// <summary>
        /// Core bond status reported as PreviousBondStatus in the next bond event; it starts as
        /// NotBonded, so the first event reports a move from NotBonded.
        /// </summary>
        private BondStatus previousCoreBondStatus = BondStatus.NotBonded;
        #endregion

        #region TASK ALIASING

        /// <summary>
        /// Pending result of the radio-enable prompt, completed by OnActivityResult; a second
        /// EnableServices call replaces it, leaving an earlier awaiter without a result.
        /// </summary>
        private TaskCompletionSource<bool>? _enableBluetoothRadioCompletion;
        /// <summary>
        /// Pending result of NativeRemoveBond, completed by DeviceBondStateChanged or by a failed
        /// removeBond call.
        /// </summary>
        private TaskCompletionSource<bool>? _removeBondTaskCompletionSource;

        #endregion

        #region LIFECYCLE

        /// <summary>
        /// Constructor used by the Android runtime when wrapping an existing Java object; it sets
        /// up none of the Bluetooth handles or services.
        /// </summary>
        public DroidBLEManager(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public DroidBLEManager(ILocationServicesManager locationServices, ISettingsNavigation settingsNavigation)
        {
            _manager = (global::Android.Bluetooth.BluetoothManager?)global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.BluetoothService);
            _adapter = BluetoothAdapter.DefaultAdapter;
            _scanner = _adapter?.BluetoothLeScanner;
            _locationServicesManager = locationServices;
            _settingsNavigation = settingsNavigation;

            // Static slot through which radio and bond broadcasts reach this manager; constructing
            // another instance overwrites it, so only the newest instance gets those calls.
            BluetoothReceiver.DroidManager = this;
        }

        #endregion

        #region INTERFACE IMPLEMENTATION


        public bool IsBTAdapterEnabled
        {
            // Reports false both when the radio is off and when the device has no Bluetooth
            // adapter at all.
            get { return _adapter?.IsEnabled ?? false; }
        }

        /// <summary>
        /// returns true if connected or connecting
        /// </summary>
        /// <returns>The Connected.</returns>
        public bool IsConnected()
        {
            // Asks the system for GATT devices in either Connected or Connecting state; a single
            // match is enough to count as connected.
            var gattDevices = _manager!.GetDevicesMatchingConnectionStates(ProfileType.Gatt, new[] { (int)State.Connected, (int)State.Connecting });
            if (gattDevices is not null && gattDevices.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called by BeginScan after the handles are refreshed: a disabled radio throws
        /// BluetoothRadioDisabled, otherwise the location services manager runs its own BLE
        /// configuration check.
        /// </summary>
        protected virtual void CheckRadioStatusAndPermissions()
        {
            if (IsBTAdapterEnabled)
            {
                _locationServicesManager!.CheckIfConfiguredForBle(true);
            }
            else
            {
                throw new BLEException(BleStatus.BluetoothRadioDisabled, "BeginScan: BT Disabled");
            }
        }

        public BLEScanConfig? ScanConfig { get; set; }

        /// <summary>
        /// Starts a scan unless one is running or a GATT device is connected or connecting. The
        /// config is stored for Rescan; a null config is replaced by a default one, but the filter
        /// test still reads the argument, so a null argument always gives an unfiltered scan.
        /// BLEExceptions pass through unchanged, any other exception becomes
        /// GeneralUnspecifiedError with its message. IsScanning turns true only after StartScan
        /// returns without throwing.
        /// </summary>
        public virtual void BeginScan(BLEScanConfig? scanConfig)
        {
            if (IsScanning)
            {
                throw new BLEException(BleStatus.AlreadyScanning, "BeginScan: Already Scanning");
            }

            if (IsConnected())
            {
                throw new BLEException(BleStatus.DeviceConnected, "BeginScan: Device Connected");
            }

            ScanConfig = scanConfig;
            if (ScanConfig is null)
            {
                ScanConfig = new BLEScanConfig();
            }

            try
            {
                RefreshBluetoothManager();

                CheckRadioStatusAndPermissions();

                // Filter and settings are used only when the config has a filter with
                // FilterEnabled set; otherwise the scanner's default settings apply.
                if (scanConfig?.Filter is not null && scanConfig.Filter.FilterEnabled)
                {
                    var settings = SetScanSettings(scanConfig.PowerOptimized);

                    var scanFilters = new List<ScanFilter>
                    {
                        SetScanFilter(scanConfig.Filter)
                    };

                    _scanner!.StartScan(scanFilters, settings, this);
                }
                else
                {
                    _scanner!.StartScan(this);
                }
                IsScanning = true;
                ScanningStateChangedEvent?.Invoke(this, new BluetoothScanningStateArgs { Scanning = true });
            }
            catch (BLEException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new BLEException(BleStatus.GeneralUnspecifiedError, ex.Message);
            }
        }

        /// <summary>
        /// Restarts scanning with the stored ScanConfig. A missing config or a connected device
        /// becomes GeneralUnspecifiedError. A PersmissionsDenied failure asks for permission and,
        /// if granted, calls Rescan again, which repeats the whole check. Any other BLEException is
        /// rethrown as GeneralUnspecifiedError prefixed with "Rescan Failed".
        /// </summary>
        public async void Rescan()
        {
            if (!IsScanning)
            {
                //Refresh Bluetooth Manager in case we lost BT while app was in background
                RefreshBluetoothManager();

                try
                {
                    if (ScanConfig is not null && !IsConnected())
                    {
                        BeginScan(ScanConfig);
                    }
                    else
                    {
                        throw new BLEException(BleStatus.GeneralUnspecifiedError, "No Configuration available");
                    }
                }
                catch (BLEException bx)
                {
                    if (bx.Type == BleStatus.PersmissionsDenied)
                    {
                        if (await _locationServicesManager!.RequestPermission())
                        {
                            Rescan();
                        }
                        else
                        {
                            throw new BLEException(BleStatus.PersmissionsDenied,
                                "Rescan: Permissions Denied");
                        }
                    }
                    else
                    {
                        throw new BLEException(BleStatus.GeneralUnspecifiedError,
                            $"Rescan Failed: {bx.Message}");
                    }
                }
            }
            else
            {
                throw new BLEException(BleStatus.AlreadyScanning, "BeginScan: Already Scanning");
            }
        }

        /// <summary>
        /// Re-reads the system service, default adapter and LE scanner; the adapter is assumed
        /// present here, unlike in the constructor.
        /// </summary>
        protected void RefreshBluetoothManager()
        {
            _manager = (global::Android.Bluetooth.BluetoothManager?)global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.BluetoothService);
            _adapter = BluetoothAdapter.DefaultAdapter;
            _scanner = _adapter!.BluetoothLeScanner;
        }

        /// <summary>
        /// Every match is reported, matching is sticky with up to two matches, extended advertising
        /// is allowed, and the 1M PHY is scanned in balanced mode.
        /// </summary>
        private ScanSettings SetScanSettings(bool powerOptimized)
        {
            var builder = new ScanSettings.Builder();

            //General
            builder.SetCallbackType(ScanCallbackType.AllMatches);
            builder.SetMatchMode(BluetoothScanMatchMode.Sticky);     //DEFAULT Level	Max Advertisements    Advertisement Duration
            builder.SetNumOfMatches(2);                              //1	                Aggresive 			3-10s
            builder.SetLegacy(false);                                //2	                Sticky 			    30-60s
            builder.SetPhy(BluetoothPhy.Le1m); //default ScanSettingsPhy.Le1M
            builder.SetScanMode(global::Android.Bluetooth.LE.ScanMode.Balanced);

            return builder.Build();
        }

        /// <summary>
        /// Only the first enabled criterion is applied, in the order address, name, primary service
        /// UUID, manufacturer data, service data; if no flag is set the filter has no criteria.
        /// Data must be non-null whenever any flag is set.
        /// </summary>
        private ScanFilter SetScanFilter(BLEScanFilter filter)
        {
            var builder = new ScanFilter.Builder();

            if (filter.FilterByDeviceAddress)
            {
                builder.SetDeviceAddress(filter.Data!.DeviceAddress);
            }
            else if (filter.FilterByDeviceName)
            {
                builder.SetDeviceName(filter.Data!.DeviceName);
            }
            else if (filter.FilterByServiceUUID)
            {
                // The GUID goes through its string form so Java's UUID parser builds the
                // ParcelUuid the filter needs.
                var uuid = new ParcelUuid(UUID.FromString(filter.Data!.PrimaryServiceUuid.ToString()));
                builder.SetServiceUuid(uuid);
            }
            else if (filter.FilterByManufacturingData)
            {
                var id = filter.Data!.ManufacturingId;
                var data = filter.Data!.ManufacturingData;
                var dataMask = filter.Data!.ManufacturingDataMask;
                // Without a mask the manufacturer payload must match as given; with one, only the
                // masked bits are compared.
                if(dataMask is not null)
                    builder.SetManufacturerData(id, data, dataMask);
                else
                    builder.SetManufacturerData(id, data);
            }
            else if (filter.FilterByServiceData)
            {
                var uuidStr = filter.Data!.ServiceDataUuid.ToString();
                var data = filter.Data!.ServiceData;
                var uuid = new ParcelUuid(UUID.FromString(uuidStr));

                builder.SetServiceData(uuid, data);
            }

            return builder.Build();
        }

        /// <summary>
        /// Clears IsScanning and raises the stopped event after asking the scanner to stop,
        /// whatever state the flag was in before.
        /// </summary>
        public void StopScan()
        {
            _scanner!.StopScan(this);
            IsScanning = false;

            ScanningStateChangedEvent?.Invoke(this, new BluetoothScanningStateArgs { Scanning = false });
        }

        public BLEPairedType IsPaired(string identifier)
        {
            // Looks the identifier up among the adapter's bonded devices by exact string match on
            // the hardware address.
            var nativeDevice = _adapter!.BondedDevices!.ToList().FirstOrDefault(device => device.Address == identifier);

            return nativeDevice is not null ? BLEPairedType.Paired : BLEPairedType.Unpaired;
        }


        #endregion

        #region EVENTS

        public event EventHandler<BluetoothEnabledStateArgs>? EnabledStateChangedEvent;

        protected void FireBluetoothStateChangedEvent(BluetoothEnabledStateArgs args)
        {
            EnabledStateChangedEvent?.Invoke(this, args);
        }

        public event EventHandler<BluetoothScanningStateArgs>? ScanningStateChangedEvent;

        protected void FireScanningStateChangedEvent(BluetoothScanningStateArgs args)
        {
            ScanningStateChangedEvent?.Invoke(this, args);
        }

        public event EventHandler<BluetoothPeripheralDiscoveredEventArgs>? PeripheralDiscoveredEvent;

        protected void FirePeripheralDiscoveredEvent(BluetoothPeripheralDiscoveredEventArgs args)
        {
            PeripheralDiscoveredEvent?.Invoke(this, args);
        }

        public event EventHandler? EnableServicesExecutedEvent;

        public event EventHandler<BluetoothPeripheralReconnectedEventArgs>? PeripheralReconnectedEvent;

        public event EventHandler<DeviceBondStateChangedEventArgs>? DeviceBondingStateChangedEvent;

        /// <summary>
        /// Each result builds a new peripheral chain: native wrapper, a queueing layer around it,
        /// and a BLEPeripheral whose services store shares that same queueing instance.
        /// DeveloperOptions.UseNewHardware chooses the fixed-layout parser instead of the TLV
        /// parser; the fixed-layout parser can return null, and that null is passed on as the
        /// event's Data.
        /// </summary>
        public override void OnScanResult([GeneratedEnum] ScanCallbackType callbackType, ScanResult? result)
        {
            var nativeDevice = new DroidBluetoothPeripheral(result!.Device!);
            var queueingDevice = new DroidQueueingPeripheral(nativeDevice);
            var device = new BLEPeripheral(queueingDevice, new ServicesStore(queueingDevice));
            var advertData = DeveloperOptions.UseNewHardware ? ParseNewAdvertisementData(result.ScanRecord!) : ParseAdvertisementData(result.ScanRecord);

            PeripheralDiscoveredEvent?.Invoke(this, new BluetoothPeripheralDiscoveredEventArgs { Data = advertData!, Peripheral = device });
        }

        /// <summary>
        /// Maps the platform failure code onto a BLEException. The adapter is disabled for every
        /// code except AlreadyStarted. The scan is then marked stopped and the exception travels in
        /// the scanning event's Error property rather than being thrown.
        /// </summary>
        public override void OnScanFailed([GeneratedEnum] ScanFailure errorCode)
        {
            BleLogger.Debug($"{this} OnScanFailed: {errorCode}");

            BLEException? ex = null;

            switch (errorCode)
            {
                case (ScanFailure.AlreadyStarted):
                    ex = new BLEException(BleStatus.AlreadyScanning, errorCode.ToString());
                    break;
                case (ScanFailure.ApplicationRegistrationFailed):
                    _adapter!.Disable();
                    ex = new BLEException(BleStatus.MissingAppIdentifier, errorCode.ToString());
                    break;
                case (ScanFailure.InternalError):
                    _adapter!.Disable();
                    ex = new BLEException(BleStatus.HardwareUnsupported, errorCode.ToString());
                    break;
                default:
                    _adapter!.Disable();
                    ex = new BLEException(BleStatus.GeneralUnspecifiedError, errorCode.ToString());
                    break;
            }

            IsScanning = false;
            ScanningStateChangedEvent?.Invoke(this, new BluetoothScanningStateArgs { Scanning = false, Error = ex });
        }

        #endregion

        #region STATE         

        /// <summary>
        /// Only the final On and Off states raise EnabledStateChangedEvent; other states are just
        /// logged.
        /// </summary>
        internal void BluetoothStateChanged(State state)
        {
            BleLogger.Debug($"{DbgUtil.Now(false)} :: BluetoothStateChanged: {state}");

            switch (state)
            {
                case State.Off:
                    EnabledStateChangedEvent?.Invoke(this, new BluetoothEnabledStateArgs { Enabled = false });
                    break;
                case State.On:
                    EnabledStateChangedEvent?.Invoke(this, new BluetoothEnabledStateArgs { Enabled = true });
                    break;
            }
        }

        /// <summary>
        /// Updates the core bond status and settles any pending NativeRemoveBond. The task gets
        /// true only for a move from Bonded to None; Bonding, Bonded, or None after any other state
        /// give false. Because TrySetResult is used, events after the first leave a settled task
        /// unchanged. For example, states Bonded then None yield true, while Bonding then None
        /// yield false on the Bonding event.
        /// </summary>
        internal void DeviceBondStateChanged(Bond state)
        {
            BleLogger.Debug($"{DbgUtil.Now(false)} :: DeviceBondState: {state}");

            switch (state)
            {
                case Bond.None:
                {
                    currentCoreBondStatus = BondStatus.NotBonded;
                    if(previousNativeState == Bond.Bonded)
                        _removeBondTaskCompletionSource?.TrySetResult(true);
                    else
                        _removeBondTaskCompletionSource?.TrySetResult(false);
                    break;
                }
                case Bond.Bonding:
                    currentCoreBondStatus = BondStatus.Bonding;
                    _removeBondTaskCompletionSource?.TrySetResult(false);
                    break;
                case Bond.Bonded:
                    currentCoreBondStatus = BondStatus.Bonded;
                    _removeBondTaskCompletionSource?.TrySetResult(false);
                    break;
            }

            DeviceBondingStateChangedEvent?.Invoke(this, new DeviceBondStateChangedEventArgs
            {
                PreviousBondStatus = previousCoreBondStatus,
                CurrentBondStatus = currentCoreBondStatus
            });

            //Save states locally for use in next method call
            previousNativeState = state;
            // Saved after the event so the next call compares against this one.
            previousCoreBondStatus = currentCoreBondStatus;
        }

        #endregion




        #region HELPERS


        /// <summary>
        /// Walks the raw scan record as length-type-value records, where each length byte counts
        /// the type byte plus payload. Collects 16-bit and 128-bit service UUIDs and the
        /// manufacturer payload, then appends the platform's parsed ServiceUuids, with no
        /// de-duplication, so a UUID can appear twice.
        /// </summary>
        private BLEAdvertisementData? ParseAdvertisementData(ScanRecord? scanRecord)
        {
            var uuids = new List<Guid>();
            byte[]? manufacturerData = null;

            var data = scanRecord!.GetBytes();

            var i = 0;
            // The loop ends once fewer than three bytes remain from i, so a final record too short
            // for a length, type and data byte is not read.
            while (i < data!.Length - 2)
            {
                int length = data[i++];

                // tlv, skip trailing 0s
                if (length == 0)
                    break;

                // stop at a record that runs past the end of the scan record
                if (i + length > data.Length)
                    break;

                int type = data[i++];

                BleLogger.Debug($"DroidBLEManager: ParseAdvertismentData | type: {type}");
                switch (type)
                {
                    case 2: // Partial list of 16-bit UUIDs
                    case 3: // Complete list of 16-bit UUIDs
                        while (length > 2)
                        {
                            // Two bytes little-endian: bytes 0x0D then 0x18 give value 0x180D.
                            // Length drops by two per UUID, so a record of length 3 yields one
                            // UUID and leaves length 1.
                            int value = data[i++];
                            value += (data[i++] << 8);
                            length -= 2;

                            var hexString = Java.Lang.String.Format("%08x", value);
                            uuids.Add(GuidParser.Parse(hexString));
                        }
                        // Skips any payload byte left after the UUID pairs; with length 1 this
                        // adds 0 and i is already at the next record.
                        i += length - 1;
                        break;

                    case 6: // Partial list of 128-bit UUIDs
                    case 7: // Complete list of 128-bit UUIDs
                        while (length >= 16)
                        {
                            try
                            {
                                // Each UUID is 16 bytes starting at i; the post-increment plus the
                                // 15 added in finally moves i a full 16 bytes, whether or not the
                                // wrap succeeds.
                                var buffer = Java.Nio.ByteBuffer.Wrap(data, i++, 16).Order(Java.Nio.ByteOrder.LittleEndian);
                                var guid = new byte[buffer!.Remaining()];
                                buffer.Get(guid);
                                uuids.Add(new Guid(guid));
                            }
                            catch (Java.Lang.IndexOutOfBoundsException)
                            {
                                // ignore invalid data
                            }
                            finally
                            {
                                i += 15;
                                length -= 16;
                            }
                        }
                        break;

                    case 255: // Manufacturer Specific Data
                        // Payload is length minus one bytes after the type byte, e.g. length 5
                        // gives 4 bytes; if several such records occur, the last one wins.
                        manufacturerData = data.Skip(i).Take(length - 1).ToArray();

                        if (!BitConverter.IsLittleEndian)
                            manufacturerData = manufacturerData.Reverse().ToArray();
                        i += length - 1;
                        break;

                    default:
                        i += length - 1;
                        break;
                }
            }


            if (scanRecord.ServiceUuids is not null)
            {

                foreach (var parcelUuid in scanRecord.ServiceUuids)
                {
                    var uuidStr = parcelUuid.ToString();
                    uuids.Add(new Guid(uuidStr));
                }
            }

            return new BLEAdvertisementData(uuids, manufacturerData);
        }

        /// <summary>
        /// Reads a fixed-offset layout rather than TLV records: name length at byte 3 and name from
        /// byte 5 as ASCII, two bytes from 23 as a hyphenated hex string, mode byte 25, version
        /// bytes 26 to 29, and seven bytes from 23. A short record throws out of range, which is
        /// logged and gives null.
        /// </summary>
        private BLEAdvertisementData? ParseNewAdvertisementData(ScanRecord scanRecord)
        {
            var scanRecordBytes = scanRecord.GetBytes();
            try
            {
                if (scanRecordBytes != null)
                {
                    var deviceNameLength = scanRecordBytes[3];
                    var deviceNameBytes = new byte[deviceNameLength];
                    Array.Copy(scanRecordBytes, 5, deviceNameBytes, 0, deviceNameLength);
                    var deviceName = Encoding.ASCII.GetString(deviceNameBytes);
                    var deviceIp = BitConverter.ToString(new[] { scanRecordBytes[23], scanRecordBytes[24] });


                    //DeviceState
                    var advertisedDeviceModes = (AdvertisedDeviceModes) scanRecordBytes[25];
                    var majorVersion = scanRecordBytes[27];
                    var minorVersion = scanRecordBytes[28];
                    var patchVersion = scanRecordBytes[29];
                    var buildNumber = scanRecordBytes[26];
                    // Version fields map to major, minor, build and revision, so bytes 27..29 of
                    // 1, 2, 3 with byte 26 of 45 give 1.2.3.45.
                    var firmware = new Version(majorVersion, minorVersion, patchVersion, buildNumber);

                    var macAddress = new byte[7];
                    Array.Copy(scanRecordBytes, 23, macAddress, 0, 7);

                    return new BLEAdvertisementData(deviceName, deviceIp, advertisedDeviceModes, firmware, macAddress);
                }
            }
            catch (System.Exception e)
            {
                BleLogger.Error("Error parsing advertisement data", e);
            }

            return null;
        }
       
        #endregion

        #region ACTIVITY RESULT HANDLING

        public void ShowSystemSettings()
        {
            _settingsNavigation!.NavigateToSettings(SettingsNavigationDestination.BluetoothSettings);
        }


        /// <summary>
        /// Shows the system prompt to turn the radio on and waits until OnActivityResult receives
        /// this request code; the hosting activity must forward its result here, or the await never
        /// completes.
        /// </summary>
        public async Task<bool> EnableServices()
        {
            _enableBluetoothRadioCompletion = new TaskCompletionSource<bool>();

            var intent = new Intent(ActionRequestEnable);
            Platform.CurrentActivity!.StartActivityForResult(intent, EnableBluetoothRadioRequestCode);

            return await _enableBluetoothRadioCompletion.Task;
        }

        /// <summary>
        /// Any result other than Ok, including the user cancelling, completes the pending enable
        /// request with false.
        /// </summary>
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent? data)
        {
            if (requestCode == EnableBluetoothRadioRequestCode)
            {
                if (resultCode == Result.Ok)
                    _enableBluetoothRadioCompletion?.TrySetResult(true);
                else
                    _enableBluetoothRadioCompletion?.TrySetResult(false);
            }
        }

        #endregion

        #region AUTO CONNECT

        /// <summary>
        /// The identifier is only logged; the stored reconnect target is cleared in any case.
        /// Errors from disconnecting are swallowed so the peripheral reference is always dropped.
        /// </summary>
        public void CancelReconnect(string? identifier)
        {
            BleLogger.Debug($"{DbgUtil.Now(false)} :: {nameof(CancelReconnect)}({identifier})");

            _reconnectIdentifier = null;
            if (_autoConnectPeripheral is not null)
            {
                try
                {
                    _autoConnectPeripheral.Disconnect(true);
                }
                catch (System.Exception)
                {

                }
                _autoConnectPeripheral = null;
            }
        }

        #endregion

        #region REMOVE BOND   

        /// <summary>
        /// Removes a bond through the device's removeBond method, looked up by name on the Java
        /// class and called with no arguments. The returned task completes from
        /// DeviceBondStateChanged when the next bond event arrives, or at once with false if the
        /// call throws. A device that isn't bonded returns false without calling anything.
        /// </summary>
        public async Task<bool> NativeRemoveBond(IBLEDevice device)
        {
            BleLogger.Debug($"{DbgUtil.Now(false)} :: {nameof(NativeRemoveBond)}");
            
            var nativeDevice = _adapter!.BondedDevices?.ToList().Where(x => x.Address == device.OSIdentifier).FirstOrDefault();
            if (nativeDevice is not null && IsPaired(device.OSIdentifier) == BLEPairedType.Paired)
            {
                // Continuations run asynchronously so the awaiting code doesn't execute inline
                // inside the bond-state callback that completes this task.
                _removeBondTaskCompletionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

                try
                {
                    nativeDevice.Class!.GetMethod("removeBond", null).Invoke(nativeDevice, null);
                    BleLogger.Debug($"{DbgUtil.Now(false)} :: {nameof(NativeRemoveBond)} :: Success {nativeDevice.Address}");
                }
                catch (MissingMethodException x)
                {
                    BleLogger.Error(Errors.Device.DeviceBond, new Dictionary<string, string>{{"{exception stack}", x.StackTrace!}}, x);
                    _removeBondTaskCompletionSource?.SetResult(false);
                }
                catch (System.Exception ex)
                {
                    BleLogger.Error(Errors.Device.DeviceBond, new Dictionary<string, string>{{"{exception stack}", ex.StackTrace!}}, ex);
                    _removeBondTaskCompletionSource?.SetResult(false);
                }
            }
            else
            {
                return false;
            }

            
            
            // Waits for the bond event; a successful call with no later bond broadcast leaves this
            // await pending.
            return await _removeBondTaskCompletionSource!.Task;
        }

        #endregion

    }
}
