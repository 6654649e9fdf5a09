// Stand-in for Mono.Android's Android.Bluetooth.LE: the scanner reports the adapter's simulated
// peripherals that match its filters, on the main loop; ScanRecord parses the advertising data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.OS;
using Android.Runtime;

namespace Android.Bluetooth.LE
{
    public enum ScanCallbackType
    {
        AllMatches = 1
    }

    public enum BluetoothScanMatchMode
    {

        Aggressive = 1,

        Sticky = 2
    }

    public enum ScanMode
    {

        LowPower = 0,

        Balanced = 1,

        LowLatency = 2
    }

    public enum ScanFailure
    {

        AlreadyStarted = 1,

        ApplicationRegistrationFailed = 2,

        InternalError = 3
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        protected ScanCallback()
        {
        }

        protected ScanCallback(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
        }

        public virtual void OnScanFailed(ScanFailure errorCode)
        {
        }
    }

    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        readonly Dictionary<ScanCallback, List<ScanFilter>> _scans = new Dictionary<ScanCallback, List<ScanFilter>>();

        internal BluetoothLeScanner()
        {
        }

        public void StartScan(ScanCallback callback) => StartScan(null, null, callback);

        public void StartScan(IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback)
        {
            lock (_scans)
            {
                if (_scans.ContainsKey(callback))
                {
                    Looper.MainLooper.Post(() => callback.OnScanFailed(ScanFailure.AlreadyStarted));
                    return;
                }
                _scans[callback] = filters?.ToList() ?? new List<ScanFilter>();
            }
            foreach (var peripheral in BluetoothAdapter.DefaultAdapter.Peripherals)
                Report(peripheral);
        }

        public void StopScan(ScanCallback callback)
        {
            lock (_scans)
                _scans.Remove(callback);
        }

        internal void Report(SimulatedPeripheral peripheral)
        {
            var result = new ScanResult(peripheral.Device, new ScanRecord(peripheral.ScanRecord));
            List<KeyValuePair<ScanCallback, List<ScanFilter>>> scans;
            lock (_scans)
                scans = _scans.ToList();
            foreach (var scan in scans.Where(s => s.Value.Count == 0 || s.Value.Any(f => f.Matches(result))))
            {
                Looper.MainLooper.Post(() =>
                {
                    bool scanning;
                    lock (_scans)
                        scanning = _scans.ContainsKey(scan.Key);
                    if (scanning && BluetoothAdapter.DefaultAdapter.IsEnabled)
                        scan.Key.OnScanResult(ScanCallbackType.AllMatches, result);
                });
            }
        }
    }

    public sealed class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, ScanRecord scanRecord)
        {
            Device = device;
            ScanRecord = scanRecord;
        }

        public BluetoothDevice Device { get; }

        public ScanRecord ScanRecord { get; }
    }

    /// <summary>The advertising data: length-type-value structures, parsed as Android does.</summary>
    public sealed class ScanRecord : Java.Lang.Object
    {
        readonly byte[] _bytes;
        readonly List<ParcelUuid> _serviceUuids = new List<ParcelUuid>();
        internal readonly Dictionary<int, byte[]> ManufacturerData = new Dictionary<int, byte[]>();
        internal readonly Dictionary<ParcelUuid, byte[]> ServiceData = new Dictionary<ParcelUuid, byte[]>();

        internal ScanRecord(byte[] bytes)
        {
            _bytes = bytes ?? new byte[0];
            var i = 0;
            while (i < _bytes.Length && _bytes[i] != 0 && i + 1 + _bytes[i] <= _bytes.Length)
            {
                var length = _bytes[i];
                var type = _bytes[i + 1];
                var data = _bytes.Skip(i + 2).Take(length - 1).ToArray();
                switch (type)
                {
                    case 0x02: case 0x03: AddUuids(data, 2); break;
                    case 0x04: case 0x05: AddUuids(data, 4); break;
                    case 0x06: case 0x07: AddUuids(data, 16); break;
                    case 0x08: case 0x09: DeviceName = Encoding.UTF8.GetString(data); break;
                    // Only 16-bit service data (type 0x16) is read here. Android also parses
                    // 32-bit (0x20) and 128-bit (0x21) service data, so filters on those UUIDs
                    // never match in this stub.
                    case 0x16 when data.Length >= 2: ServiceData[Uuid(data.Take(2).ToArray())] = data.Skip(2).ToArray(); break;
                    case 0xFF when data.Length >= 2: ManufacturerData[data[0] | (data[1] << 8)] = data.Skip(2).ToArray(); break;
                }
                i += 1 + length;
            }
        }

        public string DeviceName { get; }

        /// <summary>Null when the advertisement lists no service, as on Android.</summary>
        public IList<ParcelUuid> ServiceUuids => _serviceUuids.Count > 0 ? _serviceUuids : null;

        public byte[] GetBytes() => _bytes;

        void AddUuids(byte[] data, int size)
        {
            for (var j = 0; j + size <= data.Length; j += size)
                _serviceUuids.Add(Uuid(data.Skip(j).Take(size).ToArray()));
        }

        /// <summary>A little-endian 16-, 32- or 128-bit UUID; short ones sit in the Bluetooth base UUID.</summary>
        static ParcelUuid Uuid(byte[] littleEndian)
        {
            var hex = string.Concat(littleEndian.Reverse().Select(b => b.ToString("x2")));
            var text = littleEndian.Length == 16 ? hex : hex.PadLeft(8, '0') + "00001000800000805f9b34fb";
            return new ParcelUuid(Java.Util.UUID.FromString(Guid.ParseExact(text, "N").ToString("D")));
        }
    }

    public sealed class ScanSettings : Java.Lang.Object
    {
        ScanSettings()
        {
        }

        public sealed class Builder : Java.Lang.Object
        {
            /// <summary>
            /// Every setter here ignores its argument, so the built settings carry no callback
            /// type, match mode, scan mode, number of matches, legacy flag or PHY. StartScan never
            /// reads settings either. On Android these values shape the scan.
            /// </summary>
            public Builder SetCallbackType(ScanCallbackType callbackType) => this;
            public Builder SetMatchMode(BluetoothScanMatchMode matchMode) => this;
            public Builder SetNumOfMatches(int numOfMatches) => this;
            public Builder SetLegacy(bool legacy) => this;
            public Builder SetPhy(BluetoothPhy phy) => this;
            public Builder SetScanMode(ScanMode scanMode) => this;
            public ScanSettings Build() => new ScanSettings();
        }
    }

    public sealed class ScanFilter : Java.Lang.Object
    {
        string _address;
        string _name;
        ParcelUuid _serviceUuid;
        ParcelUuid _serviceDataUuid;
        byte[] _serviceData;
        int _manufacturerId = -1;
        byte[] _manufacturerData;
        byte[] _manufacturerDataMask;

        ScanFilter()
        {
        }

        internal bool Matches(ScanResult result)
        {
            var record = result.ScanRecord;
            if (_address != null && _address != result.Device.Address)
                return false;
            // Here the name filter also passes when it equals the device's own name. Android's
            // ScanFilter compares only against the scan record's advertised device name.
            if (_name != null && _name != record.DeviceName && _name != result.Device.Name)
                return false;
            if (_serviceUuid != null && record.ServiceUuids?.Contains(_serviceUuid) != true)
                return false;
            if (_serviceDataUuid != null && !(record.ServiceData.TryGetValue(_serviceDataUuid, out var serviceData) && Partial(_serviceData, null, serviceData)))
                return false;
            if (_manufacturerId >= 0 && !(record.ManufacturerData.TryGetValue(_manufacturerId, out var data) && Partial(_manufacturerData, _manufacturerDataMask, data)))
                return false;
            return true;
        }

        static bool Partial(byte[] expected, byte[] mask, byte[] data) =>
            expected == null || (data.Length >= expected.Length
                && expected.Select((b, i) => mask == null ? b == data[i] : (b & mask[i]) == (data[i] & mask[i])).All(m => m));

        public sealed class Builder : Java.Lang.Object
        {
            readonly ScanFilter _filter = new ScanFilter();

            public Builder SetDeviceAddress(string deviceAddress) { _filter._address = deviceAddress; return this; }
            public Builder SetDeviceName(string deviceName) { _filter._name = deviceName; return this; }
            public Builder SetServiceUuid(ParcelUuid serviceUuid) { _filter._serviceUuid = serviceUuid; return this; }
            public Builder SetServiceData(ParcelUuid serviceDataUuid, byte[] serviceData) { _filter._serviceDataUuid = serviceDataUuid; _filter._serviceData = serviceData; return this; }
            public Builder SetManufacturerData(int manufacturerId, byte[] manufacturerData) => SetManufacturerData(manufacturerId, manufacturerData, null);

            public Builder SetManufacturerData(int manufacturerId, byte[] manufacturerData, byte[] manufacturerDataMask)
            {
                _filter._manufacturerId = manufacturerId;
                _filter._manufacturerData = manufacturerData;
                _filter._manufacturerDataMask = manufacturerDataMask;
                return this;
            }

            /// <summary>
            /// Build returns the builder's single filter object, so setters called after Build
            /// still change filters that were already built. Android's Build creates a new
            /// ScanFilter each time.
            /// </summary>
            public ScanFilter Build() => _filter;
        }
    }
}
