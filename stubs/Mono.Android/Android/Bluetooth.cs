// Stand-in for Mono.Android's Android.Bluetooth: the adapter, devices and GATT client of Android,
// talking to simulated peripherals that a host adds to the adapter (SimulatedPeripheral, stand-in
// only). GATT callbacks run in order on one binder thread; state changes are broadcast as on
// Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Java.Util;

namespace Android.Bluetooth
{
    public enum State
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
        Off = 10,
        TurningOn = 11,
        On = 12,
        TurningOff = 13
    }

    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12
    }

    public enum BluetoothTransports
    {

        Auto = 0,

        Le = 2
    }

    public enum BluetoothPhy
    {

        Le1m = 1
    }

    public enum ProfileType
    {

        Gatt = 7
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3
    }

    public enum GattConnectionPriority
    {
        Balanced = 0,
        High = 1,
        LowPower = 2
    }

    public enum GattStatus
    {
        Success = 0,
        ReadNotPermitted = 2,
        WriteNotPermitted = 3,
        InsufficientAuthentication = 5,
        RequestNotSupported = 6,
        InvalidOffset = 7,
        InsufficientAuthorization = 8,
        InvalidAttributeLength = 13,
        InsufficientEncryption = 15,
        ConnectionCongested = 143,
        Failure = 257
    }

    public enum GattServiceType
    {
        Primary = 0,
        Secondary = 1
    }

    [Flags]
    public enum GattProperty
    {
        Broadcast = 1,
        Read = 2,
        WriteNoResponse = 4,
        Write = 8,
        Notify = 16,
        Indicate = 32,
        SignedWrite = 64,
        ExtendedProps = 128
    }

    [Flags]
    public enum GattPermission
    {
        Read = 1,
        ReadEncrypted = 2,
        Write = 16,
        WriteEncrypted = 32
    }

    [Flags]
    public enum GattDescriptorPermission
    {
        Read = 1,
        Write = 16
    }

    public sealed class BluetoothManager : Java.Lang.Object
    {
        internal static BluetoothManager System { get; } = new BluetoothManager();

        BluetoothManager()
        {
        }

        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;

        public ProfileState GetConnectionState(BluetoothDevice device, ProfileType profile) =>
            device.Peripheral.IsConnected ? ProfileState.Connected : ProfileState.Disconnected;

        public IList<BluetoothDevice> GetDevicesMatchingConnectionStates(ProfileType profile, int[] states) =>
            Adapter.Peripherals.Select(p => p.Device).Where(d => states.Contains((int)GetConnectionState(d, profile))).ToList();
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";

        readonly List<SimulatedPeripheral> _peripherals = new List<SimulatedPeripheral>();
        readonly BluetoothLeScanner _scanner = new BluetoothLeScanner();

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        BluetoothAdapter()
        {
        }

        public State State { get; private set; } = State.Off;

        public bool IsEnabled => State == State.On;

        /// <summary>Null while Bluetooth is off, as on Android.</summary>
        public BluetoothLeScanner BluetoothLeScanner => IsEnabled ? _scanner : null;

        public ICollection<BluetoothDevice> BondedDevices =>
            IsEnabled ? Peripherals.Where(p => p.Bonded).Select(p => p.Device).ToList() : new List<BluetoothDevice>();

        internal IReadOnlyList<SimulatedPeripheral> Peripherals
        {
            get { lock (_peripherals) return _peripherals.ToList(); }
        }

        /// <summary>
        /// Enable and Disable switch the state at once, with one broadcast, no TurningOn or
        /// TurningOff step, and always return true. Android moves through the intermediate state
        /// asynchronously.
        /// </summary>
        public bool Enable() => SetState(State.On);

        public bool Disable() => SetState(State.Off);

        bool SetState(State state)
        {
            if (State != state)
            {
                State = state;
                // The broadcast carries only the new state, while Android's also carries the
                // previous one.
                Application.Context.SendBroadcast(new Intent(ActionStateChanged).PutExtra(ExtraState, (int)state));
            }
            return true;
        }

        /// <summary>Stand-in only: a peripheral comes into range (running scans report it).</summary>
        public void AddPeripheral(SimulatedPeripheral peripheral)
        {
            lock (_peripherals)
                _peripherals.Add(peripheral);
            _scanner.Report(peripheral);
        }

        /// <summary>Stand-in only: a peripheral goes out of range.</summary>
        public void RemovePeripheral(SimulatedPeripheral peripheral)
        {
            lock (_peripherals)
                _peripherals.Remove(peripheral);
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";

        internal BluetoothDevice(SimulatedPeripheral peripheral)
        {
            Peripheral = peripheral;
        }

        internal SimulatedPeripheral Peripheral { get; }

        public string Address => Peripheral.Address;

        public string Name => Peripheral.Name;

        public Bond BondState => Peripheral.Bonded ? Bond.Bonded : Bond.None;

        /// <summary>
        /// autoConnect and transport are ignored. The connection is always made on the binder
        /// thread, even with Bluetooth off or the peripheral out of range, where Android would not
        /// connect.
        /// </summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransports transport)
        {
            var gatt = new BluetoothGatt(this, callback);
            gatt.Connect();
            return gatt;
        }

        /// <summary>The hidden removeBond() that apps reach through Java reflection.</summary>
        internal bool RemoveBond()
        {
            if (!Peripheral.Bonded)
                return false;
            Peripheral.Bonded = false;
            // The broadcast carries only the new bond state, while Android's also names the device
            // and the previous bond state.
            Application.Context.SendBroadcast(new Intent(ActionBondStateChanged).PutExtra(ExtraBondState, (int)Bond.None));
            return true;
        }
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        readonly List<BluetoothGattCharacteristic> _characteristics = new List<BluetoothGattCharacteristic>();

        public BluetoothGattService(UUID uuid, GattServiceType serviceType)
        {
            Uuid = uuid;
            Type = serviceType;
        }

        public UUID Uuid { get; }

        public GattServiceType Type { get; }

        public IList<BluetoothGattCharacteristic> Characteristics => _characteristics;

        public bool AddCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            characteristic.Service = this;
            _characteristics.Add(characteristic);
            return true;
        }
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        readonly List<BluetoothGattDescriptor> _descriptors = new List<BluetoothGattDescriptor>();
        byte[] _value;

        public BluetoothGattCharacteristic(UUID uuid, GattProperty properties, GattPermission permissions)
        {
            Uuid = uuid;
            Properties = properties;
            Permissions = permissions;
        }

        public UUID Uuid { get; }

        public GattProperty Properties { get; }

        public GattPermission Permissions { get; }

        public BluetoothGattService Service { get; internal set; }

        public IList<BluetoothGattDescriptor> Descriptors => _descriptors;

        /// <summary>On a client copy: the peripheral's own characteristic.</summary>
        internal BluetoothGattCharacteristic Remote { get; set; }

        public bool AddDescriptor(BluetoothGattDescriptor descriptor)
        {
            descriptor.Characteristic = this;
            _descriptors.Add(descriptor);
            return true;
        }

        public byte[] GetValue() => _value;

        public bool SetValue(byte[] value)
        {
            _value = value;
            return true;
        }
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        internal static readonly Java.Util.UUID ClientCharacteristicConfiguration = Java.Util.UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        byte[] _value;

        public BluetoothGattDescriptor(UUID uuid, GattDescriptorPermission permissions)
        {
            Uuid = uuid;
            Permissions = permissions;
        }

        public static IList<byte> EnableNotificationValue => new byte[] { 0x01, 0x00 };
        public static IList<byte> EnableIndicationValue => new byte[] { 0x02, 0x00 };
        public static IList<byte> DisableNotificationValue => new byte[] { 0x00, 0x00 };

        public UUID Uuid { get; }

        public GattDescriptorPermission Permissions { get; }

        public BluetoothGattCharacteristic Characteristic { get; internal set; }

        internal BluetoothGattDescriptor Remote { get; set; }

        public byte[] GetValue() => _value;

        public bool SetValue(byte[] value)
        {
            _value = value;
            return true;
        }
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
        }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
        }

        public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
        }

        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
        }

        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
        }

        public virtual void OnDescriptorRead(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
        }

        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
        }

        public virtual void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
        {
        }

        public virtual void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status)
        {
        }
    }

    /// <summary>
    /// The GATT client of one connection. One operation at a time: a read or write while another
    /// waits for its callback is refused (false), as on Android.
    /// </summary>
    public sealed class BluetoothGatt : Java.Lang.Object
    {
        internal static readonly Looper Binder = new Looper("binder");

        readonly BluetoothGattCallback _callback;
        readonly List<BluetoothGattService> _services = new List<BluetoothGattService>();
        readonly HashSet<BluetoothGattCharacteristic> _notifying = new HashSet<BluetoothGattCharacteristic>();
        bool _closed;
        bool _busy;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Device = device;
            _callback = callback;
        }

        public BluetoothDevice Device { get; }

        public IList<BluetoothGattService> Services => _services;

        internal bool IsConnected { get; private set; }

        SimulatedPeripheral Peripheral => Device.Peripheral;

        public bool Connect()
        {
            if (_closed)
                return false;
            Binder.Post(() =>
            {
                if (_closed)
                    return;
                IsConnected = true;
                Peripheral.Connected(this);
                _callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected);
            });
            return true;
        }

        public void Disconnect()
        {
            Binder.Post(() =>
            {
                if (_closed || !IsConnected)
                    return;
                Drop();
                _callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected);
            });
        }

        public void Close()
        {
            _closed = true;
            Binder.Post(Drop);
        }

        void Drop()
        {
            IsConnected = false;
            _busy = false;
            _notifying.Clear();
            Peripheral.Disconnected(this);
        }

        /// <summary>The client's copy of the peripheral's database.</summary>
        public bool DiscoverServices() => Start(() =>
        {
            _services.Clear();
            foreach (var remote in Peripheral.Services)
            {
                var service = new BluetoothGattService(remote.Uuid, remote.Type);
                foreach (var remoteCharacteristic in remote.Characteristics)
                {
                    var characteristic = new BluetoothGattCharacteristic(remoteCharacteristic.Uuid, remoteCharacteristic.Properties, remoteCharacteristic.Permissions) { Remote = remoteCharacteristic };
                    foreach (var remoteDescriptor in remoteCharacteristic.Descriptors)
                        characteristic.AddDescriptor(new BluetoothGattDescriptor(remoteDescriptor.Uuid, remoteDescriptor.Permissions) { Remote = remoteDescriptor });
                    service.AddCharacteristic(characteristic);
                }
                _services.Add(service);
            }
            _callback.OnServicesDiscovered(this, GattStatus.Success);
        });

        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            if ((characteristic.Properties & GattProperty.Read) == 0)
                return false;
            return Start(() =>
            {
                var status = Peripheral.Read(characteristic.Remote);
                if (status == GattStatus.Success)
                    characteristic.SetValue(characteristic.Remote.GetValue());
                _callback.OnCharacteristicRead(this, characteristic, status);
            });
        }

        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            if ((characteristic.Properties & (GattProperty.Write | GattProperty.WriteNoResponse)) == 0)
                return false;
            var value = characteristic.GetValue();
            return Start(() => _callback.OnCharacteristicWrite(this, characteristic, Peripheral.Write(characteristic.Remote, value)));
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            var value = descriptor.GetValue();
            return Start(() => _callback.OnDescriptorWrite(this, descriptor, Peripheral.WriteDescriptor(descriptor.Remote, value)));
        }

        /// <summary>Whether notifications of the characteristic reach this client's callback.</summary>
        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            if (!IsConnected)
                return false;
            lock (_notifying)
            {
                if (enable)
                    _notifying.Add(characteristic);
                else
                    _notifying.Remove(characteristic);
            }
            return true;
        }

        public bool RequestConnectionPriority(GattConnectionPriority connectionPriority) => IsConnected;

        /// <summary>
        /// No callback follows this request here, while Android answers RequestMtu with
        /// OnMtuChanged.
        /// </summary>
        public bool RequestMtu(int mtu) => IsConnected;

        bool Start(Action operation)
        {
            lock (_services)
            {
                if (_closed || !IsConnected || _busy)
                    return false;
                _busy = true;
            }
            Binder.Post(() =>
            {
                if (!IsConnected)
                    return;
                _busy = false;
                operation();
            });
            return true;
        }

        /// <summary>A notification or indication from the peripheral.</summary>
        internal void Changed(BluetoothGattCharacteristic remote, byte[] value) => Binder.Post(() =>
        {
            BluetoothGattCharacteristic characteristic;
            lock (_notifying)
                characteristic = _notifying.FirstOrDefault(c => c.Remote == remote);
            if (!IsConnected || characteristic == null)
                return;
            characteristic.SetValue(value);
            _callback.OnCharacteristicChanged(this, characteristic);
        });
    }

    /// <summary>
    /// Stand-in only: a peripheral in range of the adapter, filled by a host with its advertisement,
    /// its GATT database (services, characteristics, descriptors) and its answers. It stores what
    /// is written; a subclass answers commands by overriding OnWrite and calling Notify.
    /// </summary>
    public class SimulatedPeripheral
    {
        readonly List<BluetoothGatt> _connections = new List<BluetoothGatt>();

        public SimulatedPeripheral(string address, string name, byte[] scanRecord)
        {
            Address = address;
            Name = name;
            ScanRecord = scanRecord;
            Device = new BluetoothDevice(this);
        }

        public string Address { get; }

        public string Name { get; }

        /// <summary>The advertising data a scan reports.</summary>
        public byte[] ScanRecord { get; set; }

        public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();

        public bool Bonded { get; set; }

        public BluetoothDevice Device { get; }

        internal bool IsConnected
        {
            get { lock (_connections) return _connections.Count > 0; }
        }

        internal void Connected(BluetoothGatt gatt)
        {
            lock (_connections)
            {
                if (!_connections.Contains(gatt))
                    _connections.Add(gatt);
            }
        }

        internal void Disconnected(BluetoothGatt gatt)
        {
            lock (_connections)
                _connections.Remove(gatt);
        }

        internal GattStatus Read(BluetoothGattCharacteristic characteristic) => OnRead(characteristic);

        internal GattStatus Write(BluetoothGattCharacteristic characteristic, byte[] value) => OnWrite(characteristic, value);

        internal GattStatus WriteDescriptor(BluetoothGattDescriptor descriptor, byte[] value)
        {
            descriptor.SetValue(value);
            return GattStatus.Success;
        }

        /// <summary>Answers a read; on success the characteristic's value is what the client gets.</summary>
        protected virtual GattStatus OnRead(BluetoothGattCharacteristic characteristic) => GattStatus.Success;

        /// <summary>Answers a write: stores the value.</summary>
        protected virtual GattStatus OnWrite(BluetoothGattCharacteristic characteristic, byte[] value)
        {
            characteristic.SetValue(value);
            return GattStatus.Success;
        }

        /// <summary>
        /// Sends a value of the characteristic to each connected client that enabled notifications
        /// or indications in its Client Characteristic Configuration descriptor.
        /// </summary>
        public void Notify(BluetoothGattCharacteristic characteristic, byte[] value)
        {
            characteristic.SetValue(value);
            var configuration = characteristic.Descriptors.FirstOrDefault(d => d.Uuid.Equals(BluetoothGattDescriptor.ClientCharacteristicConfiguration))?.GetValue();
            if (configuration == null || configuration.All(b => b == 0))
                return;
            List<BluetoothGatt> connections;
            lock (_connections)
                connections = _connections.ToList();
            foreach (var gatt in connections)
                gatt.Changed(characteristic, value);
        }
    }
}
