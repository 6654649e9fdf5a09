using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;
using LANBEREX.BLE.Mobile.Util;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Represents a remote peripheral device that can be connected to, along with a 
    /// set of remote services that this device exposes.
    /// </summary>
    public class BLEPeripheral : IBLEPeripheral, IEquatable<IBLEPeripheral>, IDisposable
    {
        readonly IServicesStore _serviceStore;
        readonly INativeBLEPeripheral _nativePeripheral;

        bool _disposed;
        readonly object _lockDispose = new object();

        /// <summary>
        /// Shared by all instances, so the logged Id is a running count of constructions, not a
        /// per-device number.
        /// </summary>
        static int id = 0;

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// <param name="nativePeripheral"></param>
        /// <param name="servicesStore"></param>
        public BLEPeripheral(INativeBLEPeripheral nativePeripheral, IServicesStore servicesStore)
        {
            // Incremented before logging, so the first instance constructed logs Id 1.
            id++;
            BleLogger.Debug($"{this}: Construct BLEPeripheral with Id {id}");
            _nativePeripheral = nativePeripheral;
            _serviceStore = servicesStore;

            // These handlers are removed again only in Dispose; until then the native peripheral
            // holds a reference to this wrapper.
            _nativePeripheral.ConnectionStateChanged += NativePeripheral_ConnectionStateChanged;
            _nativePeripheral.CharacteristicChanged += NativePeripheral_CharacteristicChanged;
        }

        /// <summary>
        /// Destructs an instance.
        /// </summary>
        ~BLEPeripheral()
        {
            // The finalizer takes the same path as Dispose; the _disposed flag makes the body a
            // no-op if Dispose already ran.
            Dispose();
        }

        public void Dispose()
        {
            BleLogger.Debug($"{this}: {DbgUtil.Now(false)} Dispose:");
            // Double-checked flag: the outer test skips the lock once disposed, and the inner test
            // under the lock lets only one caller dispose the native peripheral and detach the
            // handlers.
            if (!_disposed)
            {
                lock (_lockDispose)
                {
                    if (!_disposed)
                    {
                        // The flag is set before the native dispose, so the body runs at most once
                        // even if that call throws.
                        _disposed = true;
                        _nativePeripheral.Dispose();
                        _nativePeripheral.ConnectionStateChanged -= NativePeripheral_ConnectionStateChanged;
                        _nativePeripheral.CharacteristicChanged -= NativePeripheral_CharacteristicChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the device's status.
        /// </summary>
        public PeripheralStatus CurrentStatus
        {
            get
            {
                try
                {
                    // This getter never throws; a native failure is logged and reported as
                    // PeripheralStatus.Unknown.
                    return _nativePeripheral.CurrentStatus;
                }
                catch (Exception ex)
                {
                    BleLogger.Error(Errors.Device.GetDeviceStatusFailure, null, ex, null);
                    return PeripheralStatus.Unknown;
                }
            }
        }

        /// <summary>
        /// Gets the device's id.
        /// </summary>
        public string Identifier
        {
            get
            {
                try
                {
                    // This getter never throws; a native failure is logged and reported as an
                    // empty string.
                    return _nativePeripheral.Identifier;
                }
                catch (Exception ex)
                {
                    BleLogger.Error(Errors.Device.GetDeviceAddressFailure, null, ex, null);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Connect to the remote device.
        /// </summary>
        /// <returns>Connection status</returns>
        /// <see cref="IBLEPeripheral"/>
        public async Task<bool> Connect(int timeoutMs)
        {
            try
            {
                // A null result and a non-success status both yield false; only exceptions reach
                // the caller, after being logged and rethrown.
                var eventResult = await _nativePeripheral.Connect(timeoutMs);
                if (eventResult == null)
                {
                    BleLogger.Error($"BLEPeripheral.Connect unsuccessful : native connect state returned null");
                    return false;
                }
                if (eventResult.Status == BleStatus.Success) return true;
                BleLogger.Error($"BLEPeripheral.Connect unsuccessful : Status : {eventResult.Status} Message : {eventResult.Message} Details : {eventResult.Details}");
                return false;
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Device.ConnectDeviceFailure, null, ex, null);
                throw;
            }
        }

        /// <summary>
        /// Allow the native layer try to establish a BLE connection.
        /// </summary>
        /// <see cref="IBLEPeripheral"/>
        public IBleEvent ReConnect()
        {
            try
            {
                // The native event is returned as is; exceptions are logged under the same error
                // code as Connect and rethrown.
                return _nativePeripheral.AutoReconnect();
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Device.ConnectDeviceFailure, null, ex, null);
                throw;
            }
        }

        /// <summary>
        /// Disconnect from the remote Peripheral.
        /// </summary>
        /// <returns>Event arguments that provide information about whether the disconnect was succesful.</returns>
        /// <see cref="IBLEPeripheral"/>
        public async Task<IBleEvent> Disconnect(bool isHardDisconnect = true)
        {
            try
            {
                // isHardDisconnect is passed through unchanged; exceptions are logged and
                // rethrown.
                return await _nativePeripheral.Disconnect(isHardDisconnect);
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Device.DisconnectDeviceFailure, null, ex, null);
                throw;
            }

        }

        /// <summary>
        /// Uses the remote device to look for services and returns metadata about the
        /// discovered services.
        /// </summary>
        /// <returns>List of services on the device</returns>
        /// <see cref="IBLEPeripheral"/>
        public async Task<IBleEvent> DiscoverServices(int timeoutMs)
        {
            IBleEvent eventResult;
            try
            {
                eventResult = await _nativePeripheral.DiscoverServices(timeoutMs);
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Device.DiscoverDeviceServicesFailure, null, ex, null);
                // A thrown exception becomes a ServiceDiscoveryError event, so callers detect
                // failure by checking Status rather than catching.
                eventResult = new BleServiceDiscoveryEvent(BleStatus.ServiceDiscoveryError, $"{Errors.Device.DiscoverDeviceServicesFailure}", BleGattStatus.None, null);
            }

            return eventResult;
        }

        /// <summary>
        /// Returns a list of IBLEService for this peripheral.
        /// </summary>
        /// <returns></returns>
        /// <see cref="IBLEPeripheral"/>
        public List<IBLEService> GetServices()
        {
            // Starts as an empty list, so a native failure returns an empty list rather than null.
            var result = new List<IBLEService>();
            try
            {
                result = _nativePeripheral.GetServices();
            }
            catch (Exception e)
            {
                BleLogger.Error(Errors.Device.GetDeviceServicesFailure, null, e, null);
                return result;
            }

            return result;
        }

        /// <summary>
        /// Override of IEquatable interface.
        /// </summary>
        /// <param name="other">Other BLEDevice</param>
        /// <returns>True if the addresses match</returns>
        /// <see cref="IEquatable{T}"/>
        public bool Equals(IBLEPeripheral other)
        {
            // A null other gives a null identifier, and string.Equals(null) is false.
            return Identifier.Equals(other?.Identifier);
        }

        /// <summary>
        /// Allows the user to write to one of the device's characteristics.
        /// </summary>
        /// <param name="characteristicUuid">Id (UUID) of the characteristic user wishes to write to</param>
        /// <param name="value">Buffer containing the values to write</param>
        /// <returns>WriteCharacteristicResult indicating whether the write was successful</returns>
        public Task<IBleEvent> WriteCharacteristic(Guid characteristicUuid, byte[] value, int timeoutMs)
        {
            IBLECharacteristic characteristic;
            try
            {
                characteristic = _serviceStore.FindCharacteristic(characteristicUuid);
                if (characteristic == null)
                {
                    // An unknown characteristic yields a completed task carrying CharacteristicNull,
                    // as in ReadCharacteristic.
                    return Task.FromResult((IBleEvent)new BleEvent(BleStatus.CharacteristicNull, $"None", BleGattStatus.None));
                }
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Characteristic.WriteCharacteristicFailure, new Dictionary<string, string>() { { "{characteristicUuid}", characteristicUuid.ToString() } }, ex, null);
                return Task.FromResult((IBleEvent)new BleEvent(BleStatus.Unknown, ex.Message, BleGattStatus.None));
            }
            // The native call is outside the try, so its exceptions reach the caller without being
            // logged here.
            return _nativePeripheral.WriteCharacteristic(characteristic, value, timeoutMs);
        }

        /// <summary>
        /// Allows the user to request a read of one of the device's characteristics.
        /// </summary>
        /// <param name="characteristicUuid">Id (UUID) of the characteristic user wishes to read</param>
        /// <param name="timeoutMs">Timeout in ms to command execution</param>
        /// <returns>ReadCharacteristicResult indicating whether the read was successful and the value of the characteristic</returns>
        public Task<IBleEvent> ReadCharacteristic(Guid characteristicUuid, int timeoutMs)
        {
            IBLECharacteristic characteristic;
            try
            {
                characteristic = _serviceStore.FindCharacteristic(characteristicUuid);
                if (characteristic == null)
                {
                    // Unlike DeregisterNotification, a missing characteristic returns
                    // a completed task carrying CharacteristicNull.
                    return Task.FromResult((IBleEvent)new BleEvent(BleStatus.CharacteristicNull, $"None", BleGattStatus.None));
                }
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Characteristic.ReadCharacteristicFailure, new Dictionary<string, string>() { { "{characteristicUuid}", characteristicUuid.ToString() } }, ex, null);
                // A lookup exception is reported as an Unknown event carrying the exception
                // message rather than being rethrown.
                return Task.FromResult((IBleEvent)new BleEvent(BleStatus.Unknown, ex.Message, BleGattStatus.None));
            }
            return _nativePeripheral.ReadCharacteristic(characteristic, timeoutMs);
        }

        /// <summary>
        /// Registers for BLE notifications on a certain characteristic of the remote device.
        /// </summary>
        /// <param name="characteristicUuid">Id (UUID) of the characteristic user wants to register for</param>
        /// <param name="descriptorUuid">Id (UUID) of the corresponding descriptor</param>
        /// <param name="timeoutMs">Timeout in ms to command execution</param>
        /// <returns>RegisterCharacteristicNotificationResult that indicates if the registration was successful</returns>
        public Task<IBleEvent> RegisterForNotifications(Guid characteristicUuid, Guid descriptorUuid, bool requiresAck, int timeoutMs)
        {
            IBLECharacteristic characteristic;
            IBLEDescriptor descriptor;
            try
            {
                // The characteristic must be found before the descriptor is looked up, and the
                // descriptor is searched by both UUIDs; a miss at either step returns a completed
                // task carrying a failure event.
                characteristic = _serviceStore.FindCharacteristic(characteristicUuid);
                if (characteristic == null)
                {
                    return Task.FromResult((IBleEvent)new BleEvent(BleStatus.CharacteristicNull, $"None", BleGattStatus.None));
                }
                descriptor = _serviceStore.FindDescriptor(characteristicUuid, descriptorUuid);
                if (descriptor == null)
                {
                    return Task.FromResult((IBleEvent)new BleEvent(BleStatus.Unknown, $"Descriptor not found", BleGattStatus.None));
                }
            }
            catch (Exception ex)
            {
                // Lookup failures for both the characteristic and the descriptor are logged under
                // FindCharacteristicFailure, with both UUIDs.
                BleLogger.Error(Errors.Characteristic.FindCharacteristicFailure, new Dictionary<string, string>() { { "{characteristicUuid}", characteristicUuid.ToString() }, { "{descriptorUuid}", descriptorUuid.ToString() } }, ex, null);
                return Task.FromResult((IBleEvent)new BleEvent(BleStatus.Unknown, ex.Message, BleGattStatus.None));
            }
            // The native call is outside the try, so its exceptions are neither logged nor caught
            // here.
            return _nativePeripheral.RegisterForNotifications(characteristic, descriptor, requiresAck, timeoutMs);
        }

        /// <summary>
        /// Deregisters for BLE notifications on a certain characteristic of the remote device.
        /// </summary>
        /// <param name="characteristicUuid">Id (UUID) of the characteristic user wants to deregister from</param>
        /// <param name="descriptorUuid">Id (UUID) of the corresponding descriptor</param>
        /// <param name="timeoutMs">Timeout in ms to command execution</param>
        /// <returns>DeregisterCharacteristicNotificationResult indicating if the deregistration was successful</returns>
        public Task<IBleEvent> DeregisterNotification(Guid characteristicUuid, Guid descriptorUuid, int timeoutMs)
        {
            IBLECharacteristic characteristic;
            IBLEDescriptor descriptor;
            try
            {
                characteristic = _serviceStore.FindCharacteristic(characteristicUuid);
                if (characteristic == null)
                {
                    return null;
                }
                // The same lookup order as RegisterForNotifications applies; a miss at either step
                // returns a null Task.
                descriptor = _serviceStore.FindDescriptor(characteristicUuid, descriptorUuid);
                if (descriptor == null)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                BleLogger.Error(Errors.Characteristic.FindCharacteristicFailure, new Dictionary<string, string>() { { "{characteristicUuid}", characteristicUuid.ToString() }, { "{descriptorUuid}", descriptorUuid.ToString() } }, ex, null);
                return null;
            }
            return _nativePeripheral.DeregisterNotification(characteristic, descriptor, timeoutMs);
        }

        /// <summary>
        /// Characteristic changed notification from native layer.
        /// </summary>
        /// <see cref="CharacteristicChanged"/>
        /// <see cref="OnNativeCharacteristicChangedEventArgs"/>
        /// <see cref="OnCharacteristicChangedEventArgs"/>
        private void NativePeripheral_CharacteristicChanged(object sender, OnNativeCharacteristicChangedEventArgs e)
        {
            // The args are rebuilt with this wrapper as the peripheral, so subscribers never see
            // the native object.
            var args = new OnCharacteristicChangedEventArgs(this, e.Uuid, e.Value);
            CharacteristicChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Connection status changed notification from native layer.
        /// </summary>
        /// <see cref="ConnectionStateChanged"/>
        /// <see cref="OnConnectionStateChangedEventArgs"/>
        private void NativePeripheral_ConnectionStateChanged(object sender, OnConnectionStateChangedEventArgs e)
        {
            BleLogger.Debug($"{this} {DbgUtil.Now(false)} :: NativePeripheral_ConnectionStateChanged: {e.Status}");
            // The native args are forwarded unchanged; only the sender is replaced with this
            // wrapper.
            ConnectionStateChanged?.Invoke(this, e);
        }

        public event EventHandler<OnCharacteristicChangedEventArgs> CharacteristicChanged;
        public event EventHandler<OnConnectionStateChangedEventArgs> ConnectionStateChanged;

        public bool RequestConnectionPriority(ConnectionPriority connectionPriority)
        {
            // Not wrapped in try/catch like the other calls, so native exceptions propagate
            // unlogged.
            return _nativePeripheral.RequestConnectionPriority(connectionPriority);
        }

        public bool RequestMTU(int mtu)
        {
            return _nativePeripheral.RequestMTU(mtu);
        }

        /// <summary>
        /// The native peripheral reads no descriptors.
        /// </summary>
        public Task<IBleEvent> ReadDescriptor(Guid descriptorUuid, int timeoutMs)
        {
            throw new NotSupportedException();
        }
    }
}
