using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Util;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Abstract BLE Device class
    /// </summary>
    public abstract class BLEDevice : IBLEDevice, IDisposable
    {
        bool _disposed;
        /// <summary>
        /// Counts nested retry attempts within RetryConnectionFlow; it is reset in that method's
        /// finally block.
        /// </summary>
        int tryCount = 0;
        private readonly object _lockDispose = new object();
        BLEConfiguration _serviceTemplate;
        EventHandler<OnConnectionStateChangedEventArgs> _onConnectionChange;

        /// <summary>
        /// Get or set a flag indicating whether the connection process is completed
        /// </summary>
        public bool ConnectionRetryInProgress { get; set; }

        #region Abstract Methods
        public abstract Task<bool> SaveDeviceDocument();
        public abstract void BuildTemplate();
        #endregion
        
        /// <summary>
        /// The template that developers fill out when using BLE
        /// </summary>
        public BLEConfiguration ServiceTemplate
        {
            get
            {
                // The template is built lazily on first access; the subclass's BuildTemplate is
                // expected to assign it through the setter, otherwise this returns null.
                if (_serviceTemplate == null)
                    BuildTemplate();
                return _serviceTemplate;
            }
            set
            {
                _serviceTemplate = value;
            }
        }
        /// <summary>
        /// Event Invocation handler for Connection change event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void InvokeOnConnectionChange(OnConnectionStateChangedEventArgs e)
        {
            _onConnectionChange?.Invoke(this, e);
        }

        public event EventHandler<OnConnectionStateChangedEventArgs> OnDeviceReady;

        /// <summary>
        /// On Connection Change event.
        /// </summary>
        public event EventHandler<OnConnectionStateChangedEventArgs> OnConnectionChange
        {
            add
            {
                // Handlers can only be attached once a peripheral exists; unsubscribing without
                // one is silently ignored.
                if (Peripheral != null)
                {
                    BleLogger.Debug("OnConnectionChange Add");
                    // Removing before adding keeps a handler from being attached twice when the
                    // same delegate subscribes again.
                    _onConnectionChange -= value;
                    _onConnectionChange += value;
                }
                else throw new NullReferenceException("Peripheral is null");
            }
            remove
            {
                if (Peripheral != null)
                {
                    BleLogger.Debug("OnConnectionChange Remove");
                    _onConnectionChange -= value;
                }
            }
        }

        /// <summary>
        /// Whether the device [BLE level] pairing is complete and is locally stored.
        /// </summary>
        public virtual bool IsPaired { get; set; }
        /// <summary>
        /// Whether the device is ready to perform BLE operations.
        /// </summary>
        public virtual bool IsReady
        {
            get
            {
                if (Peripheral == null) return false;
                // Ready requires a connection and at least one discovered service, and when notify
                // or indicate is required, completed registration as well.
                if (Peripheral.CurrentStatus == PeripheralStatus.Connected && Peripheral.GetServices().Any())
                {
                    if (Parameters.RequiresNotifyIndicate)
                    {
                        return RegisteredForAllUpdates;
                    }

                    return true;
                }
                return false;
            }
        }
        public virtual bool IsConnected => Peripheral?.CurrentStatus == PeripheralStatus.Connected;
        /// <summary>
        /// BLE device advertisement data info.
        /// </summary>
        public BLEAdvertisementData AdvData { get; set; }
        /// <summary>
        /// Timeouts and options used when working with the device.
        /// </summary>
        public BLEDeviceParameters Parameters { get; set; } = new BLEDeviceParameters();

        /// <summary>
        /// The peripheral, which represents the BLE device.
        /// </summary>
        public IBLEPeripheral Peripheral { get; set; }
        public string OSIdentifier => Peripheral?.Identifier;
        public bool RegisteredForAllUpdates { get; set; }
        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="peripheral"></param>
        /// <param name="data"></param>
        public BLEDevice(IBLEPeripheral peripheral, BLEAdvertisementData data)
        {
            Peripheral = peripheral;
            AdvData = data;
        }

        /// <summary>
        /// Constructor with input values
        /// </summary>
        /// <param name="peripheral"></param>
        public BLEDevice(IBLEPeripheral peripheral)
        {
            Peripheral = peripheral;
        }

        public BLEDevice()
        {

        }
        /// <summary>
        /// Setup the service and characteristics after connection to device
        /// </summary>
        /// <param name="registerForNotifyIndicate"></param>
        /// <returns></returns>
        public virtual async Task<bool> SetupPostConnection(bool registerForNotifyIndicate)
        {
            if (IsConnected)
            {
                try
                {
                    // Any failure here, including a missing required service, sends the flow into
                    // the retry path.
                    await ServiceDiscoveryCheck();
                    BleLogger.Debug($"SetupConnection | AlreadyRegisteredForUpdates {RegisteredForAllUpdates}");


                    if (registerForNotifyIndicate)
                    {
                        await RegisterForAllNotifications();
                        BleLogger.Debug($"{this} | Registered for notifications at {DbgUtil.Now()}");
                    }
                    return true;
                }
                catch (Exception e)
                {
                    // The retry result replaces the exception; a false return means every attempt
                    // failed without a BLEException.
                    return await RetryConnectionFlow(registerForNotifyIndicate, 500, e);
                }
            }
            else
            {
                BleLogger.Debug($"{this} | Not connected");
                throw new BLEException(BleStatus.Disconnected, "SetupConnection | Not connected");
            }
        }

        public void InvokeDeviceReady()
        {
            OnDeviceReady?.Invoke(this, new OnConnectionStateChangedEventArgs(PeripheralStatus.Connected));
        }
        /// <summary>
        /// Retry connection on failure
        /// </summary>
        /// <param name="registerForNotifyIndicate"></param>
        /// <param name="delayMillisecond"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public async Task<bool> RetryConnectionFlow(bool registerForNotifyIndicate, int delayMillisecond = 500, Exception e = null)
        {
            ConnectionRetryInProgress = true;
            tryCount++;
            // Allows up to three attempts: tryCount 1, 2 and 3 retry, and the fourth call falls
            // through to failure.
            if (tryCount < 4)
            {
                await Task.Delay(delayMillisecond);

                BleLogger.Debug($"{this} | Retrying connection flow : {tryCount} at {DbgUtil.Now()}");

                try
                {
                    // A soft disconnect is done first so the next Connect starts from a clean
                    // state.
                    var disconnected = await Disconnect(false);

                    if (disconnected?.Status == BleStatus.Success)
                    {
                        if ((await Connect()) == true)
                        {
                            // This call can itself fail and re-enter RetryConnectionFlow, sharing
                            // the same tryCount.
                            return await SetupPostConnection(registerForNotifyIndicate);
                        }
                        else
                        {
                            BleLogger.Debug($"{this} | Connect failed on retry count {tryCount} at {DbgUtil.Now()}");
                            // A nested retry's result is returned as this level's result.
                            return await RetryConnectionFlow(registerForNotifyIndicate, delayMillisecond, e);
                        }

                    }
                    else
                    {
                        BleLogger.Debug($"{this} | Disconnection failed on retry count {tryCount} at {DbgUtil.Now()}");
                        return await RetryConnectionFlow(registerForNotifyIndicate, delayMillisecond, e);
                    }

                }
                catch (Exception ex)
                {
                    BleLogger.Error($"{this} | RetryConnectionFlow failed with exception", ex);
                    throw ex;
                }
                finally
                {
                    // Runs on every exit from the attempt, so the counter is reset after the first
                    // completed pass rather than only at the end of all retries.
                    tryCount = 0;
                    ConnectionRetryInProgress = false;
                }

            }

            BleLogger.Debug($"{this} | RetryConnectionFlow failed in all attempts.");
            ConnectionRetryInProgress = false;
            // Only a BLEException from the original failure is rethrown; other exceptions become a
            // false result.
            if (e is BLEException)
                throw e;
            return false;

        }

        /// <summary>
        /// Checks if template services and characteristics are present in peripheral os services.
        /// </summary>
        /// <returns></returns>

        protected Task ServiceDiscoveryCheck()
        {
            BleLogger.Debug("ServiceDiscoveryCheck");
            // The field is checked rather than the property, so a template that has not been built
            // yet is reported as missing instead of being built here.
            if (_serviceTemplate != null)
            {
                // Check that needed services/characteristics are setup
                foreach (var serviceKv in ServiceTemplate.Services)
                {
                    // Matching is by Guid, while the template map is keyed by a lower-case string,
                    // which CharacteristicDiscoveryCheck relies on for its lookup.
                    if (Peripheral.GetServices().Any(x => x.UUID == serviceKv.Value.UUID))
                    {
                        var service = Peripheral.GetServices().Find(x => x.UUID == serviceKv.Value.UUID);

                        BleLogger.Debug($"{this} | Discovered service: {service.UUID}");

                        if (!CharacteristicDiscoveryCheck(service))
                        {
                            throw new BLEException(BleStatus.GattUnavailable, "Charactistic not found");
                        }
                    }
                    else
                    {
                        //Sometimes we have optional services in the device
                        if (!serviceKv.Value.IsOptional)
                        {
                            throw new BLEException(BleStatus.GattUnavailable, "Service not found: " + serviceKv.Value.UUID.ToString());
                        }
                    }
                }

            }
            else
            {
                throw new BLEException(BleStatus.ServiceDiscoveryServiceNull, "No Service Definition Available");
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// Lookup characteristic by GUIDs and check if it is null.
        /// </summary>
        /// <param name="serviceUUID"></param>
        /// <param name="charUuid"></param>
        /// <returns></returns>
        protected BLECharacteristic CharacteristicLookup(Guid serviceUUID, Guid charUuid)
        {
            if (Peripheral.GetServices().Any(x => x.UUID == serviceUUID))
            {
                var characteristics = Peripheral.GetServices().Find(x => x.UUID == serviceUUID).Characteristics.ToList();
                if (characteristics.Any(x => x.UUID == charUuid))
                {
                    return (BLECharacteristic)characteristics.Find(x => x.UUID == charUuid);
                }
                else
                    throw new Exception("Charactistic definition not found");
            }

            throw new BLEException(BleStatus.CharacteristicNull, serviceUUID.ToString() + "Could not be found");
        }
        /// <summary>
        /// Checks Template defined characteristics, against the os discovered service characteristics.
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        bool CharacteristicDiscoveryCheck(IBLEService service)
        {
            var serviceUuid = service.UUID.ToString().ToLower();
            // The key must be the lower-case UUID string to match how AddService stored it.
            foreach (BLECharacteristic charDefinition in ServiceTemplate.Services[serviceUuid].Characteristics)
            {
                //iterate over the services [os services] with defined template services
                // and for the os charactersitics with the defined template chars.

                //if not found in service and optial continue, otherwise;
                if (!service.Characteristics.Any(x => x.UUID == charDefinition.UUID))
                {
                    // Optionality is taken from the template definition itself.

                    //optional and not found, continue.
                    if (!charDefinition.IsOptional)
                        return false;

                }
                BleLogger.Debug($"{this} | Discovered Characteristic: {charDefinition.UUID}");
            }

            return true;
        }
        /// <summary>
        /// Make a device ready for writing.  For example, a device will not be ready if its
        /// characteristics are not discovered.
        /// </summary>
        public virtual async Task<bool> MakeReady()
        {
            BleLogger.Debug($"MakeReady: IsConnected: {IsConnected}");
            if (IsConnected)
            {
                BleLogger.Debug(DbgUtil.Now() + " :: BLEDevice.MakeReady, peripheral is " + DbgUtil.Report(Peripheral));

                var discoveryResult = await DiscoverServices();
                if (discoveryResult.Status == BleStatus.Success)
                {
                    // The order matters: notification registration, which triggers pairing, runs
                    // before the post-connection check, which runs without registering again.
                    await TriggerPairing();

                    return await SetupPostConnection(false);
                }
                throw new BleServiceDiscoveryException(discoveryResult as BleServiceDiscoveryEvent);
            }
            throw new BLEException(BleStatus.Disconnected, "MakeReady | Not connected");

        }
        /// <summary>
        /// Opens a channel to make read/write request to the BLEDevice.  
        /// __No additional work on top of a device is supported if it is not "paired".__  
        /// Perhaps more importantly, the kinds of methods one can call are restricted on 
        /// unpaired devices, so actions in a device could fail in that case.
        /// </summary>
        public virtual async Task TriggerPairing()
        {
            BleLogger.Debug($"TriggerPairing: IsConnected: {IsConnected}");
            if (IsConnected)
            {
                //only way to cause pairing to happen is to set up notifications
                await RegisterForAllNotifications();
                BleLogger.Debug($"{DbgUtil.Now(true)} :: {this} TriggerPairing: RegisterForNotifications completed");
            }
            else
            {
                throw new BLEException(BleStatus.Disconnected, this + "TriggerPairing | Not connected");
            }
        }

        /// <summary>
        /// Discover the device's services
        /// </summary>
        public async Task<IBleEvent> DiscoverServices()
        {
            BleLogger.Debug($"{this} | DiscoverServices");
            IBleEvent discoverServiceEventResult = null;
            if (IsConnected)
            {
                var services = Peripheral.GetServices();

                // GetServices is called above before Peripheral is checked for null; connection
                // status already implies a non-null peripheral.
                if (Peripheral != null && services != null)
                {
                    BleLogger.Debug($"{this} | Service discovery started at {DbgUtil.Now(true)}");

                    discoverServiceEventResult = await Peripheral.DiscoverServices(Parameters.ServiceDiscoveryTimeout);

                    BleLogger.Debug($"{this} | Service discovery complete at {DbgUtil.Now(true)}");
                }
                else
                {
                    discoverServiceEventResult = new BleServiceDiscoveryEvent(BleStatus.PeripheralNull, "DiscoverServices | BleStatus.PeripheralNull");
                }
            }
            else
            {
                discoverServiceEventResult = new BleServiceDiscoveryEvent(BleStatus.Disconnected, "DiscoverServices | Not connected");
            }
            return discoverServiceEventResult;
        }

        /// <summary>
        /// Connect to the device.  Subclass needs to set IsPaired = true.
        /// </summary>
        public async Task<bool> Connect()
        {

            // Unsubscribing first keeps repeated Connect calls, including retries, from stacking
            // duplicate handlers.
            Peripheral.ConnectionStateChanged -= new EventHandler<OnConnectionStateChangedEventArgs>(PeripheralOnConnectionStateChanged);
            Peripheral.ConnectionStateChanged += new EventHandler<OnConnectionStateChangedEventArgs>(PeripheralOnConnectionStateChanged);
            return await Peripheral.Connect(Parameters.ConnectTimeout);
        }

        /// <summary>
        /// Reconnect to a device by using cache (no scanning).
        /// </summary>
        public async void Reconnect()
        {
            BleLogger.Debug("Reconnecting at " + DbgUtil.Now());
            Peripheral.ReConnect();

            // The setup flow only resumes when a retry was interrupted; otherwise reconnecting
            // does only the peripheral-level reconnect.
            if (ConnectionRetryInProgress)
            {
                //resume connection flow async
                //we will not wait for the result
                try
                {
                    await SetupPostConnection(true);
                }
                catch (Exception ex)
                {
                    BleLogger.Error($"{this} | Reconnect setup failed", ex);
                }
            }
        }
        /// <summary>
        /// Disconnect
        /// </summary>
        /// <returns></returns>
        public async Task<IBleEvent> Disconnect(bool isHardDisconnect = true)
        {
            return await Peripheral?.Disconnect(isHardDisconnect);
        }

        /// <summary>
        /// Peripheral event OnConnectionstate changed handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PeripheralOnConnectionStateChanged(Object sender, OnConnectionStateChangedEventArgs e)
        {
            BleLogger.Debug($"Peripheral_ConnectionStateChanged:{e.Status} PeripheralStatus: {Peripheral.CurrentStatus}");
            // Intermediate states such as connecting are not forwarded to subscribers.
            if (Peripheral.CurrentStatus == PeripheralStatus.Disconnected || Peripheral.CurrentStatus == PeripheralStatus.Connected)
            {
                _onConnectionChange?.Invoke(this, e);
            }
        }
        /// <summary>
        /// To be overridden in product device child class.
        /// </summary>
        public virtual void Authenticate()
        {

        }
        /// <summary>
        /// Registers for "notify/indicate" on all characteristics 
        /// that have that capability.  This should be called by SetUpPostConnection.
        /// </summary>
        /// <returns></returns>
        public async Task RegisterForAllNotifications()
        {
            BleLogger.Debug($"RegisterForAllNotifications | IsConnected {IsConnected}");

            if (IsConnected)
            {
                try
                {
                    BleLogger.Debug($"{this} RegisterForNotifications");

                    if (ServiceTemplate.Services != null)
                    {
                        foreach (KeyValuePair<string, BLEService> kv in ServiceTemplate.Services)
                        {
                            foreach (BLECharacteristic c in kv.Value.Characteristics)
                            {
                                await RegisterForNotifications(c);
                            }
                        }

                        // Set only after every characteristic has gone through registration; a
                        // registration that throws or times out ends the loop before this.
                        RegisteredForAllUpdates = true;
                    }
                    else
                    {
                        throw new BLEException(BleStatus.ServiceNull, "Service Template Null");
                    }
                }
                catch (BLEException e)
                {
                    var status = e.Type;
                    // Disconnection keeps its status so callers can tell it apart from a notify or
                    // indicate setup failure.
                    if (e.Type != BleStatus.Disconnected)
                    {
                        status = BleStatus.NotifyIndicateEnableFailure;
                    }
                    throw new BLEException(status, "RegisterForNotifications failure: " + e.Type.ToString());
                }
            }
            else
            {
                throw new BLEException(BleStatus.Disconnected, "RegisterNotifications | Not connected");
            }
        }

        /// <summary>
        /// Register for notifications for a given characteristic and all its descriptors.
        /// </summary>
        public async Task RegisterForNotifications(BLECharacteristic characteristic)
        {
            if (IsConnected)
            {
                try
                {
                    // Only characteristics flagged for periodic updates are registered; the ack
                    // flag selects indications over notifications.
                    if (characteristic.IsEnablePeriodicUpdates || characteristic.IsEnableAckPeriodicUpdates)
                    {
                        BleLogger.Debug(DbgUtil.Now(true) + $" :: Registering for notifications (timeout: {Parameters.NotifyIndicateTimeout}) " +
                                    "<char:" + characteristic.UUID + ", " + "desc:" + BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG + ">");

                        var updates = await Peripheral.RegisterForNotifications(characteristic.UUID,
                                            Guid.Parse(BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG),
                                            characteristic.IsEnableAckPeriodicUpdates,
                                            Parameters.NotifyIndicateTimeout);

                        if (updates == null)
                        {
                            BleLogger.Debug("RegisterForNotifications | NULL ");
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new BLEException(BleStatus.NotifyIndicateEnableFailure, "RegisterForNotifications | " + e.Message);
                }
            }
            else
            {
                throw new BLEException(BleStatus.Disconnected, "RegisterForNotifications | Not connected");
            }
        }

        public void DeregisterAllNotifications()
        {
            if (IsConnected)
            {
                try
                {
                    foreach (KeyValuePair<string, BLEService> kv in ServiceTemplate.Services)
                    {
                        foreach (BLECharacteristic c in kv.Value.Characteristics)
                        {
                            if (c.IsEnablePeriodicUpdates || c.IsEnableAckPeriodicUpdates)
                            {
                                BleLogger.Debug(DbgUtil.Now(true) + $" :: Registering for notifications (timeout: {Parameters.NotifyIndicateTimeout}) " +
                                    "<char:" + c.UUID + ", " + "desc:" + BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG + ">");

                                // The deregistration result is not awaited or checked, so this
                                // returns before the peripheral confirms.
                                Peripheral.DeregisterNotification(c.UUID,
                                                                Guid.Parse(BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG),
                                                                Parameters.NotifyIndicateTimeout);

                                //NOTE -- don't notify other listeners since there is no event going out.
                                //if this is needed, then use NotificationData, or subscribe to notification characteristic changed event.


                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                throw new BLEException(BleStatus.Disconnected, "DeRegisterForNotifications | Not connected");
            }
        }

        /// <summary>
        /// Flush and cleanup BLE connection
        /// </summary>
        public virtual void CleanupConnection()
        {
            if (IsConnected)
            {
                //only need to deregister if registered at some point!
                if (RegisteredForAllUpdates)
                {
                    DeregisterAllNotifications();
                    BleLogger.Debug($"{this} | Unregistered for notifications at {DbgUtil.Now()}");
                    RegisteredForAllUpdates = false;
                }
            }
            else
            {
                throw new BLEException(BleStatus.Disconnected, "CleanupConnection | Not connected");
            }
        }
        /// <summary>
        /// Check if this device contains the peripheral
        /// </summary>
        /// <param name="peripheral"></param>
        /// <returns></returns>
        public bool Contains(IBLEPeripheral peripheral)
        {
            return Peripheral?.Equals(peripheral) ?? false;
        }

        /// <summary>
        /// The finalizer calls the same Dispose, which can dispose the peripheral from the
        /// finalizer thread.
        /// </summary>
        ~BLEDevice()
        {
            Dispose();
        }

        /// <summary>
        /// Dispose all Device and Peripherals and assign to null
        /// </summary>

        public virtual void Dispose()
        {
            if (!_disposed)
            {
                // Double-checked so concurrent Dispose calls, including the finalizer, detach and
                // dispose the peripheral only once.
                lock (_lockDispose)
                {
                    if (!_disposed)
                    {
                        // The handler is detached before the peripheral is disposed and released,
                        // so no connection events reach this device afterwards.
                        if (Peripheral != null)
                            Peripheral.ConnectionStateChanged -= PeripheralOnConnectionStateChanged;

                        _disposed = true;
                        _serviceTemplate = null;
                        AdvData = null;
                        IsPaired = false;
                        RegisteredForAllUpdates = false;
                        Peripheral?.Dispose();
                        Peripheral = null;

                    }
                }
            }
        }

        #region IOS SupportedFeatures Constants
        public bool RequestConnectionPriority(ConnectionPriority connectionPriority) => Peripheral.RequestConnectionPriority(connectionPriority);
        public bool RequestMTU(int mtu) => Peripheral.RequestMTU(mtu);
        #endregion
    }
}
