using Android.App;
using Android.Bluetooth;
using Android.Content;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Util;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Droid
{

    /// <summary>
    /// Implementation for Peripheral Android
    /// </summary>
    public class DroidBluetoothPeripheral : INativeBLEPeripheral, IDisposable
    {
        /// <summary>
        /// Pause in milliseconds. It is applied before connect, disconnect and discovery, and
        /// doubled to 1000 ms before connection priority and MTU requests, to space out native GATT
        /// calls.
        /// </summary>
        private const int _peripheralDelay = 500;

        /// <summary>
        /// Connection was lost because of remote issues (resulting in device hard reset)
        /// </summary>
        private bool isRemoteConnectivityIssue = false;

        private BluetoothDevice _device;

        /// <summary>
        /// The currently connected GATT server
        /// </summary>
        private BluetoothGatt GATT { get; set; }

        /// <summary>
        /// The callback object for BluetoothGatt
        /// </summary>
        private DroidBluetoothGattCallback _gattCallback;

        /// <summary>
        /// The manager responsible for bluetooth
        /// </summary>
        private BluetoothManager _btManager;

        /// <summary>
        /// Is a disconnect event triggered by the client itself expected
        /// If the device is forgotten or the device connection is managed by Androids AutoConnect mechanism
        /// </summary>
        private bool _isHardDisconnect = false;

        /// <summary>
        /// Whether the peripheral object has been disposed
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Lets Dispose run only once when the finalizer and an explicit call race.
        /// </summary>
        private readonly Object _lockDispose = new Object();

        /// <summary>
        /// Previous peripheral status, used to check if the notification must be sent or not
        /// </summary>
        private PeripheralStatus _previousStatus;

        #region Background tasks
        /// <summary>
        /// Whether the device is searching for services
        /// </summary>
        private bool _isDiscoveringServices = false;

        /// <summary>
        /// Background task for connecting
        /// </summary>
        private TaskCompletionSource<IBleEvent> _connectTaskCompletionSource;

        /// <summary>
        /// Background task for disconnecting
        /// </summary>
        private TaskCompletionSource<IBleEvent> _disConnectTaskCompletionSource;

        /// <summary>
        /// Background task service discovery
        /// </summary>
        private TaskCompletionSource<IBleEvent> _discoverServicesTaskCompletionSource;

        /// <summary>
        /// Background task for writing a characteristic
        /// </summary>
        private TaskCompletionSource<IBleEvent> _writeCharacteristicTaskCompletionSource;

        /// <summary>
        /// Background task for reading characteristic
        /// </summary>
        private TaskCompletionSource<IBleEvent> _readCharacteristicTaskCompletionSource;

        /// <summary>
        /// Background task for registering for notifications
        /// </summary>
        private TaskCompletionSource<IBleEvent> _registerForNotificationTaskCompletionSource;

        /// <summary>
        /// Background task for deregistering from notifications
        /// </summary>
        private TaskCompletionSource<IBleEvent> _deregisterForNotificationTaskCompletionSource;

        #endregion

        public event EventHandler<OnNativeCharacteristicChangedEventArgs> CharacteristicChanged;
        public event EventHandler<OnConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Comes from the BluetoothDevice passed in. _device is never reassigned, so the identifier
        /// stays the same across reconnects.
        /// </summary>
        public string Identifier => _device.Address;
        /// <summary>
        /// Shared by all instances and incremented on every construction. The "Instance ID" in log
        /// lines is therefore the latest construction count, not a value tied to this object.
        /// </summary>
        private static int id = 0;

        /// <summary>
        /// Create a new instance of a BluetoothDevice.
        /// </summary>
        /// <param name="device"></param>
        public DroidBluetoothPeripheral(BluetoothDevice device)
        {
            id++;
            BleLogger.Debug($"{DbgUtil.Now()} :: Construct DroidBluetoothPeripheral with id {id}");
            // CurrentStatus needs the system manager to query the GATT profile connection state.
            _btManager = (BluetoothManager)Application.Context.GetSystemService(Context.BluetoothService);
            _device = device;

            // The callback must exist before any ConnectGatt call, because Connect and
            // AutoReconnect both pass this same instance.
            InitializeGatt();
        }


        private List<IBLEService> GetSupportedGattServices()
        {
            // Null before any connection. Otherwise it returns the services of the last discovery
            // on the current GATT.
            return (GATT == null) ? null : TransformNativeServices(GATT.Services);
        }

        ~DroidBluetoothPeripheral()
        {
            // Runs Dispose on the finalizer thread. If the object was never disposed, this closes
            // the native GATT.
            this.Dispose();
        }

        public void Dispose()
        {
            // The outer test skips the lock once disposed. The inner test stops two racing callers
            // from unsubscribing and closing twice.
            if (!_disposed)
            {
                lock (_lockDispose)
                {
                    if (!_disposed)
                    {
                        _gattCallback.CharacteristicChangedEvent -= _gattCallback_CharacteristicChangedEvent;
                        _gattCallback.ConnectionStateChangedEvent -= _gattCallback_ConnectionStateChangedEvent;

                        _gattCallback.Dispose();

                        // Set before Close, so if Close throws, a later Dispose does not repeat
                        // the teardown.
                        _disposed = true;
                        // Close releases the Android client registration. Dispose then frees the
                        // managed peer.
                        GATT?.Close();
                        GATT?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Creates the GATT callback and subscribes to its events
        /// </summary>
        private void InitializeGatt()
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: InitializeGatt on Instance ID {id}");

            // Every new callback starts with the object marked as live.
            _disposed = false;
            _gattCallback = new DroidBluetoothGattCallback();

            // On a freshly created callback these removals change nothing. They keep each handler
            // subscribed exactly once.
            _gattCallback.CharacteristicChangedEvent -= _gattCallback_CharacteristicChangedEvent;
            _gattCallback.ConnectionStateChangedEvent -= _gattCallback_ConnectionStateChangedEvent;
            _gattCallback.CharacteristicChangedEvent += _gattCallback_CharacteristicChangedEvent;
            _gattCallback.ConnectionStateChangedEvent += _gattCallback_ConnectionStateChangedEvent;
        }

        /// <summary>
        /// Connects to the peripheral
        /// </summary>
        /// <param name="timeoutMs">미사용</param>
        /// <returns></returns>
        public async Task<IBleEvent> Connect(int timeoutMs)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: Connect on Instance ID {id}");

            if (_disposed)
            {
                GATT = null;
                InitializeGatt();
            }


            // A pending connect is reused, so concurrent callers await the same result. A
            // completed one is replaced, so a new attempt never returns the old result.
            if (_connectTaskCompletionSource is null || _connectTaskCompletionSource.Task.IsCompleted)
            {
                // The task completion source should run its continuation asynchronously.
                // This is crucial, since their may be async library code one wants to continue with
                // and TaskCompletionSource support doing this in the completed callback.
                // Else C# async would try to run the continuation directly, which may lead to these other
                // code parts not being able to return from our (platform specific thread) - so they didn't notice
                // the connection as established?!
                _connectTaskCompletionSource = new TaskCompletionSource<IBleEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
            }


            // Thread.Sleep blocks the caller's thread for 500 ms before any native call.
            Thread.Sleep(_peripheralDelay);
            // Reuses an existing client when Connect() accepts the request. A null GATT or a false
            // result falls through to a new ConnectGatt.
            if (GATT?.Connect() != true)
            {
                BleLogger.Debug($"{this} Connect with: _device.ConnectGatt() ", nameof(Connect));
                await Task.Run(() =>
                {
                    // 웨어러블 기기의 커넥션을 가져오지 못할 가능성이 있다고해서 바로 connection을 가져오지 않도록 한다.
                    Task.Delay(_peripheralDelay).Wait();
                    // autoConnect false makes this a direct attempt. BluetoothTransports.Le forces
                    // the LE transport on dual-mode devices.
                    GATT = _device.ConnectGatt(Application.Context, false, _gattCallback, BluetoothTransports.Le);
                });
            }

            // Completed with a result by OnConnected or by an unhandled connection error. It is
            // faulted on status 133 while disconnected.
            return await _connectTaskCompletionSource.Task;
        }

        /// <summary>
        /// Handles the success of the connection
        /// </summary>
        private void OnConnected(DroidConnectionStateChangedEventArgs eventArgs)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: Connect_Callback {eventArgs.Status} " +
                                    $"NewState {eventArgs.NewState} " +
                                    $"on Instance ID {id}");

            // Connecting to a GATT server returns its BluetoothGatt
            // Can be used for BluetoothGatt.discoverServices()
            GATT = eventArgs.Gatt;
            // OnConnected is only reached from the Success branch, so this is always
            // BleStatus.Success.
            var result = GetBleStatusFromGattStatus((int)eventArgs.Status);
            // TrySetResult does nothing if the task already completed, for example on a reconnect
            // with no pending Connect.
            _connectTaskCompletionSource?.TrySetResult(new BleEvent(result, "connected", (BleGattStatus)eventArgs.Status));

            // After a successful connection, the next disconnect counts as client-initiated again.
            isRemoteConnectivityIssue = false;
        }
        /// <summary>
        /// Auto connects to peripheral
        /// </summary>
        /// <returns></returns>
        public IBleEvent AutoReconnect()
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: AutoConnect on Instance ID {id}");

            // If the existing client accepts Connect(), nothing else happens and Throttled is
            // returned. Otherwise a new client is created with autoConnect true, so Android
            // connects when the device becomes available.
            if (GATT?.Connect() != true)
            {
                GATT = _device.ConnectGatt(Application.Context, true, _gattCallback, BluetoothTransports.Le);

                // Success only means the auto-connect request was issued. The connection itself is
                // reported later through ConnectionStateChanged.
                return new BleEvent(BleStatus.Success, ("AutoConnecting"));
            }

            // Left as is to keep backwards compatability. PeripheralStatus.Connected would be better, 
            // but currently will have no one listening
            return new BleEvent(BleStatus.Throttled, "Already Connected");
        }

        /// <summary>
        /// Disconnect from peripheral, defaults to true as basically all apps will have this behaviour 
        /// </summary>
        /// <param name="isHardDisconnect"></param>
        /// <returns></returns>
        public async Task<IBleEvent> Disconnect(bool isHardDisconnect = true)
        {
            BleEvent be;
            // OnDisconnectedSuccess reads this to decide whether to dispose. It disposes only on a
            // hard disconnect that was not a remote drop.
            _isHardDisconnect = isHardDisconnect;
            // Same reuse rule as Connect: concurrent callers share one pending disconnect.
            if (_disConnectTaskCompletionSource is null || _disConnectTaskCompletionSource.Task.IsCompleted)
            {
                _disConnectTaskCompletionSource = 
                    new TaskCompletionSource<IBleEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
            }


            if (GATT != null)
            {
                // Disconnects the peripheral if the peripheral is connected. In any case this callback will always execute BluetoothGattCallback.OnConnectionChanged
                // synchCtx in case we are NOT on the main thread.
                Application.SynchronizationContext.Post((s) =>
                {
                    // Checked again inside the post because GATT may change before the posted
                    // delegate runs.
                    if (GATT != null)
                    {
                        try
                        {
                            Task.Run(() =>
                            {
                                Task.Delay(_peripheralDelay).Wait();
                                GATT.Disconnect();
                            });                            
                        }
                        catch (Exception ex)
                        {
                            if (ex is NullReferenceException auto != true)
                            {
                                be = new BleEvent(BleStatus.Unknown, "Disconnect" + ex.Message);
                            }
                        }
                    }
                    else
                    {
                        be = new BleEvent(BleStatus.AlreadyInRequestedState, "Disconnect");
                    }
                }, null);

                // Disconnects the peripheral if native connection exists
                // As the callback might be in another thread we must await until the connection has been successfully established which means all callbacks
                // related to disconnection were successfully called already. By this we make sure the consumer knows the peripheral was e.g. dissposed 
                be = new BleEvent(BleStatus.Success, "Disconnect");
            }
            else
            {
                be = new BleEvent(BleStatus.AlreadyInRequestedState, "Disconnect");
                _disConnectTaskCompletionSource.TrySetResult(be);
            }

            // Waits for a Disconnected callback, with any status. The returned event is fixed
            // before this await, so the callback's status is not returned.
            await _disConnectTaskCompletionSource!.Task;

            return be;
        }

        /// <summary>
        /// Handle completion of disconnect command
        /// </summary>
        private void OnDisconnectedSuccess(DroidConnectionStateChangedEventArgs eventArgs)
        {
            // If it was a hard disconnect we dispose the device connection but can use it again by calling Connect again
            if (!isRemoteConnectivityIssue && _isHardDisconnect)
            {
                // Disposal happens before the disconnect task completes, so awaiting callers
                // resume with the GATT already closed. A remote drop keeps the object alive.
                this.Dispose();
            }
            // Cleared on every disconnect, so the next one is judged afresh.
            isRemoteConnectivityIssue = false;

            BleStatus bleStatus = GetBleStatusFromGattStatus((int)eventArgs.Status);

            // A disconnect during discovery fails the pending DiscoverServices instead of leaving
            // it waiting.
            if (_isDiscoveringServices)
            {
                CleanUpServiceDiscovery(new BleServiceDiscoveryEvent(BleStatus.ServiceDiscoveryFailed, $"{this} Could not start remote service discovery"));
            }
            // Only the Success branch calls this method, so bleStatus is Success here.
            _disConnectTaskCompletionSource?.TrySetResult(new BleEvent(bleStatus, "Disconnected", (BleGattStatus)eventArgs.Status));
        }


        /// <summary>
        /// Handles connection error
        /// </summary>
        private async Task OnConnectionError(GattStatus status)
        {
            // Called without await from the connection handler. Nothing observes the returned
            // task, so every exception must be caught inside.
            BleLogger.Debug($"{DbgUtil.Now()} :: OnConnectionError on Instance ID {id}  Gatt Status {status} PeripheralStatus: {CurrentStatus}");


            try
            {
                // If no error, just bail
                if (status == GattStatus.Success) return;

                // If we're connected (i.e. dropped due to out of range etc),
                // trigger a disconnect from this end to clean things up
                if (CurrentStatus == PeripheralStatus.Connected)
                {
                    // Marks the drop as remote, and Disconnect(false) clears the hard flag, so the
                    // follow-up disconnect does not dispose this peripheral.
                    isRemoteConnectivityIssue = true;
                    await this.Disconnect(false);
                    return;
                }

                // GATT error 133
                // On some Andrioid devices, you can only create a connection with a 
                // brand new Device object.
                //
                // An exception is set to notify the user
                if ((BleGattStatus)status == BleGattStatus.Error && CurrentStatus == PeripheralStatus.Disconnected)
                {
                    // Faults the pending Connect, so its awaiter receives an exception rather than
                    // a status event.
                    var exception = new BLEException(BleStatus.PairingFailed, "Pairing attempt failed, try again");
                    BleLogger.Critical($"{this} | OnConnectionError: Pairing attempt failed | CurrentStatus= {CurrentStatus} | GattStatus= {status}", exception);

                    _connectTaskCompletionSource?.TrySetException(exception);
                    return;
                }
                // psdk 8에서 Power Mode 변경시 발생하는 GatT Error
                else if (DeveloperOptions.UseNewHardware && (BleGattStatus)status == BleGattStatus.ConnectionTerminatedPeerUser && CurrentStatus == PeripheralStatus.Disconnected)
                {
                    // Only taken when DeveloperOptions.UseNewHardware is set. It releases the
                    // power-mode change wait held by BLEDeviceManager.
                    BLEDeviceManager.TimeoutTaskCancellationToken?.Dispose();
                    BLEDeviceManager.ChangePowerModeTaskResult.TrySetResult(true);
                    BleLogger.Debug("Disconnected to change power modes successfully!");
                    return;
                }

                // We've got no idea how to handle this, so log it
                BleLogger.Critical($"{this} | OnConnectionError: Unhandled GATT error! GATT Status: {(int)status}", new BLEException(BleStatus.NotReady, "Unhandled GATT Error"));
                _connectTaskCompletionSource?.TrySetResult(new BleEvent(GetBleStatusFromGattStatus((int)status), "Connect", (BleGattStatus)status));

            }
            catch (Exception ex)
            {
                BleLogger.Critical($"{this} OnConnectionError: Error handling GATT error! GATT Status: {(int)status}", ex);
            }
        }

        /// <summary>
        /// Discovering services of the connected peripheral
        /// </summary>
        /// <param name="timeoutMs"></param>
        /// <returns></returns>
        public async Task<IBleEvent> DiscoverServices(int timeoutMs)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: DiscoverServices on Instance ID {id}  Discovery State {_isDiscoveringServices}");

            if (!_isDiscoveringServices)
            {
                // Replaced only when no discovery is active, so a pending caller keeps its source.
                _discoverServicesTaskCompletionSource = new TaskCompletionSource<IBleEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
                // When not connected, the call completes at once with NotReady and no native call
                // is made.
                if (!IsConnected())
                {
                    CleanUpServiceDiscovery(
                        new BleServiceDiscoveryEvent(BleStatus.NotReady,
                        "IsConnected FALSE"));
                }
                else
                {
                    // Subscribed per discovery and removed in CleanUpServiceDiscovery, so a late
                    // callback cannot complete a later request.
                    _gattCallback.ServicesDiscoveredEvent += ServiceDiscovery_Callback;
                    _isDiscoveringServices = true;

                    // Start service discovery asnyc what keeps the task open and waits for callback to return 
                    // we must not await here which would result in sync error
                    Task.Run(() =>
                    {
                        // 웨어러블 기기에서 udpate parameter가 적용되지 않을 가능성이 있다고해서 바로 discover를 하지 않도록,,,
                        Task.Delay(_peripheralDelay).Wait();
                        // If the request cannot be queued, the link is dropped. The disconnect
                        // callback then fails the pending discovery through OnDisconnectedSuccess.
                        if (!GATT.DiscoverServices())
                        {
                            GATT.Disconnect();
                        }
                    });
                }
            }
            else
            {
                return new BleServiceDiscoveryEvent(BleStatus.Busy, $"{this} Service Discovery currently active");
            }

            return await _discoverServicesTaskCompletionSource.Task;
        }

        /// <summary>
        /// Stops service discovery in case discovery is in progress, no-op otherwise.
        /// </summary>
        /// <returns>Boolean indicating if discovery was in progress</returns>
        public bool StopServiceDiscovery()
        {
            var wasActive = false;
            if (_isDiscoveringServices)
            {
                // Completes the pending discovery with Stop. A native callback arriving later is
                // not handled because the handler is unsubscribed.
                CleanUpServiceDiscovery(new BleServiceDiscoveryEvent(BleStatus.Stop, $"{this} StopServiceDiscovery"));
                wasActive = true;
            }
            return wasActive;
        }

        /// <summary>
        /// Clean up state for service discovery and unregister callbacks
        /// </summary>
        /// <param name="reason">Reason why service discovery was cleaned up</param>
        private void CleanUpServiceDiscovery(BleEvent reason)
        {
            _isDiscoveringServices = false; // Das Ding muss immer als erstes kommen, sonst wird es wieder resettet
            _gattCallback.ServicesDiscoveredEvent -= ServiceDiscovery_Callback;

            // TrySetResult ignores a source that already completed, so repeated cleanup does not
            // change the result.
            _discoverServicesTaskCompletionSource?.TrySetResult(reason);
        }

        /// <summary>
        /// Handles service discover error
        /// </summary>
        private void HandleServiceDiscoveryError(DroidServicesDiscoveredEventArgs eventArgs)
        {
            // This path does not complete the discovery task. The forced disconnect reaches
            // OnDisconnectedSuccess, which completes it with ServiceDiscoveryFailed.
            Task.Run(() =>
            {
                Task.Delay(_peripheralDelay).Wait();
                GATT.Disconnect();
            });
        }

        /// <summary>
        /// Handle success service discovery
        /// </summary>
        private void OnServiceDiscoverySuccess(DroidServicesDiscoveredEventArgs eventArgs)
        {
            // Errors are routed to HandleServiceDiscoveryError, so this is Success here.
            var bleStatus = GetBleStatusFromGattStatus((int)eventArgs.Status);
            var services = TransformNativeServices(eventArgs.Gatt.Services);

            CleanUpServiceDiscovery(
                new BleServiceDiscoveryEvent(
                bleStatus,
                "service discovery",
                (BleGattStatus)eventArgs.Status,
                services)
            );
        }

        /// <summary>
        /// Callback of the service discovery.
        /// Can be interpreted as the finished notification, but needs to check for status.
        /// </summary>
        private void ServiceDiscovery_Callback(object sender, DroidServicesDiscoveredEventArgs e)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: ServiceDiscovery_Callback on Instance ID {id} Status: {e?.Status}");

            if (e.Status != GattStatus.Success)
            {
                HandleServiceDiscoveryError(e);
                return;
            }

            this.OnServiceDiscoverySuccess(e);
        }


        /// <summary>
        /// Convert the native android services to IBLEService
        /// </summary>
        private static List<IBLEService> TransformNativeServices(IEnumerable<BluetoothGattService> services)
        {
            // An empty sequence yields an empty list. A null sequence throws in foreach.
            var transformedServices = new List<IBLEService>();

            foreach (var service in services)
            {
                var transformedService = new AndroidBLEService(service);
                transformedServices.Add(transformedService);
            }

            return transformedServices;
        }


        public Task<IBleEvent> WriteCharacteristic(IBLECharacteristic characteristic, byte[] value, int timeoutMs)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: WriteCharacteristic: {characteristic.UUID} on Instance ID {id}");
            // Only one write may be outstanding. A new call replaces the source, and the next
            // write callback completes whichever source is current.
            _writeCharacteristicTaskCompletionSource = new 
                TaskCompletionSource<IBleEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Removing before adding keeps a single subscription. The handler removes itself on
            // the first write callback.
            _gattCallback.CharacteristicWriteEvent -= WriteCharacteristic_Callback;
            _gattCallback.CharacteristicWriteEvent += WriteCharacteristic_Callback;

            if (!IsConnected())
            {
                _writeCharacteristicTaskCompletionSource?.TrySetResult(new BleEvent(BleStatus.NotReady,
                    $"{this} write characteristic Status: {CurrentStatus}"));
                return _writeCharacteristicTaskCompletionSource.Task;
            }

            // On Android, we need to call `setValue` before the `writeCharacteristic` operation
            if (!((BluetoothGattCharacteristic)characteristic.NativeCharacteristic).SetValue(value))
            {
                _writeCharacteristicTaskCompletionSource?.TrySetResult(new BleEvent(BleStatus.WrongParameter,
                    $"{this} Local characteristic write failed"));
                return _writeCharacteristicTaskCompletionSource.Task;
            }

            // False means Android did not queue the write, for example while another GATT
            // operation is running. No callback follows, so the task is completed here.
            if (!GATT.WriteCharacteristic((BluetoothGattCharacteristic)characteristic.NativeCharacteristic))
            {
                _writeCharacteristicTaskCompletionSource?.TrySetResult(new BleEvent(BleStatus.WrongParameter,
                    $"{this} Characteristic write operation was not initiated successfully"));
            }

            return _writeCharacteristicTaskCompletionSource.Task;
        }

        /// <summary>
        /// Write event callback.
        /// Can be interpreted as the write has finished.
        /// Write is successful if status is 0.
        /// </summary>
        private void WriteCharacteristic_Callback(object sender, DroidCharacteristicWriteEventArgs e)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: WriteCharacteristic_Callback: {e.Characteristic.Uuid} on Instance ID {id}");

            // Unsubscripe
            _gattCallback.CharacteristicWriteEvent -= WriteCharacteristic_Callback;

            // Any write callback completes the current source, whichever characteristic it
            // reports.
            var bleStatus = GetBleStatusFromGattStatus((int)e.Status);
            _writeCharacteristicTaskCompletionSource?.TrySetResult(new BleEvent(bleStatus, "Write Characteristic", (BleGattStatus)e.Status));
        }


        /// <summary>
        /// Read characteristic.
        /// Read is successful if (status == 0) and returned value is not null.
        /// </summary>
        public Task<IBleEvent> ReadCharacteristic(IBLECharacteristic characteristic, int timeoutMs)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: ReadCharacteristic: {characteristic.UUID} on Instance ID {id}");

            // Same rule as writes: one outstanding read, and a new call replaces the source.
            _readCharacteristicTaskCompletionSource = new TaskCompletionSource<IBleEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
            _gattCallback.CharacteristicReadEvent -= ReadCharacteristic_Callback;
            _gattCallback.CharacteristicReadEvent += ReadCharacteristic_Callback;

            if (!IsConnected())
            {
                _readCharacteristicTaskCompletionSource?.TrySetResult(
                    new BleEvent(BleStatus.NotReady, $"{this} read characteristic Status: {CurrentStatus}"));
                return _readCharacteristicTaskCompletionSource.Task;
            }

            // False means the read was not queued and no callback will come, so the task completes
            // now with WrongParameter.
            if (!(GATT.ReadCharacteristic((BluetoothGattCharacteristic)characteristic.NativeCharacteristic)))
            {
                _readCharacteristicTaskCompletionSource?.TrySetResult(new BleEvent(BleStatus.WrongParameter, "Characteristic Read failed"));
            }

            return _readCharacteristicTaskCompletionSource.Task;
        }

        /// <summary>
        /// Callback of the read event
        /// </summary>
        private void ReadCharacteristic_Callback(object sender, DroidCharacteristicReadEventArgs e)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: ReadCharacteristic_Callback on Instance ID {id}");

            // Unsubscripe
            _gattCallback.CharacteristicReadEvent -= ReadCharacteristic_Callback;

            var bleStatus = GetBleStatusFromGattStatus((int)e.Status);
            // The value is returned even with an error status. Callers must check the status, and
            // a null value, before using it.
            var value = e.Characteristic.GetValue();

            _readCharacteristicTaskCompletionSource?.TrySetResult(
                new BleReadEvent(bleStatus, "Read Characteristic", (BleGattStatus)e.Status, value));
        }


        /// <summary>
        /// Request notifications or indications for a peripheral
        /// </summary>
        /// <param name="characteristic"></param>
        /// <param name="descriptor"></param>
        /// <param name="requiresAck">If we want indications (which require an acknowledgement).</param>
        public Task<IBleEvent> RegisterForNotifications(IBLECharacteristic characteristic, IBLEDescriptor descriptor, bool requiresAck, int timeoutMs)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: RegisterForNotifications on Instance ID {id}");

            _registerForNotificationTaskCompletionSource = new TaskCompletionSource<IBleEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
            _gattCallback.DescriptorWriteEvent -= RegisterForNotifications_Callback;
            _gattCallback.DescriptorWriteEvent += RegisterForNotifications_Callback;

            if (!IsConnected())
            {
                _registerForNotificationTaskCompletionSource?.TrySetResult(
                    new BleEvent(BleStatus.NotReady, $"{this} RegisterForNotifications Status: {CurrentStatus}"));
                return _registerForNotificationTaskCompletionSource.Task;
            }

            // This only enables local delivery to OnCharacteristicChanged. The peripheral starts
            // sending once the descriptor value below is written.
            var success = GATT.SetCharacteristicNotification((BluetoothGattCharacteristic)characteristic.NativeCharacteristic, true);
            if (success == false)
            {
                _registerForNotificationTaskCompletionSource?.TrySetResult(new BleEvent(BleStatus.WrongParameter, $"Error enabling notifications/indications for characteristic: {characteristic.UUID}"));
                return _registerForNotificationTaskCompletionSource.Task;
            }

            // The descriptor must wrap a BluetoothGattDescriptor, normally the characteristic's
            // client configuration descriptor.
            var nativeDescriptor = (BluetoothGattDescriptor)descriptor.NativeDescriptor;

            // Perepherial must acknowledge by sending us a response back to acknowledge
            var value = requiresAck ? BluetoothGattDescriptor.EnableIndicationValue.ToArray() : BluetoothGattDescriptor.EnableNotificationValue.ToArray();

            // SetValue only changes the local copy. WriteDescriptor is what sends it to the
            // peripheral.
            if (!nativeDescriptor.SetValue(value))
            {
                _registerForNotificationTaskCompletionSource?.TrySetResult(new BleEvent(BleStatus.WrongParameter, $"nativeDescriptor SetValue failed"));
                return _registerForNotificationTaskCompletionSource.Task;
            }

            // False means the write was not queued and no descriptor callback will arrive.
            if (!(GATT.WriteDescriptor(nativeDescriptor)))
            {
                _registerForNotificationTaskCompletionSource?.TrySetResult(new BleEvent(BleStatus.WrongParameter, $"WriteDescriptor failed"));
            }

            return _registerForNotificationTaskCompletionSource.Task;
        }

        /// <summary>
        /// Callback of the RegisterForNotifications
        /// </summary>
        private void RegisterForNotifications_Callback(object sender, DroidDescriptorWriteEventArgs e)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: RegisterForNotifications_Callback on Instance ID {id}");

            // Unsubscripe
            _gattCallback.DescriptorWriteEvent -= RegisterForNotifications_Callback;

            // Shares DescriptorWriteEvent with deregistration. While both are pending, one
            // descriptor write completes both tasks.
            var bleStatus = GetBleStatusFromGattStatus((int)e.Status);
            _registerForNotificationTaskCompletionSource?.TrySetResult(new BleEvent(bleStatus, "RegisterForNotifications", (BleGattStatus)e.Status));
        }

        /// <summary>
        /// Stop notifying about a given characteristic
        /// </summary>
        public Task<IBleEvent> DeregisterNotification(IBLECharacteristic characteristic, IBLEDescriptor descriptor, int timeoutMs)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: DeregisterNotification: {characteristic.UUID} on Instance ID {id}");
            _deregisterForNotificationTaskCompletionSource = new 
                TaskCompletionSource<IBleEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
            _gattCallback.DescriptorWriteEvent -= DeregisterNotifications_Callback;
            _gattCallback.DescriptorWriteEvent += DeregisterNotifications_Callback;

            if (!IsConnected())
            {
                _deregisterForNotificationTaskCompletionSource?.TrySetResult(
                    new BleEvent(BleStatus.NotReady, $"{this} DeregisterNotification Status: {CurrentStatus}"));
                return _deregisterForNotificationTaskCompletionSource.Task;
            }

            // Local delivery is switched off before the descriptor is written. If the write then
            // fails, local notifications stay off.
            var success = GATT.SetCharacteristicNotification((BluetoothGattCharacteristic)characteristic.NativeCharacteristic, false);
            if (success == false)
            {
                _deregisterForNotificationTaskCompletionSource?.TrySetResult(
                    new BleEvent(BleStatus.WrongParameter, $"Error enabling notifications/indications for characteristic: {characteristic.UUID}"));
                return _deregisterForNotificationTaskCompletionSource.Task;
            }

            var nativeDescriptor = (BluetoothGattDescriptor)descriptor.NativeDescriptor;
            if (!nativeDescriptor.SetValue(BluetoothGattDescriptor.DisableNotificationValue.ToArray()))
            {
                _deregisterForNotificationTaskCompletionSource?.TrySetResult(
                    new BleEvent(BleStatus.WrongParameter, $"nativeDescriptor.SetValue failed: {characteristic.UUID}"));
                return _deregisterForNotificationTaskCompletionSource.Task;
            }

            if (!(GATT.WriteDescriptor(nativeDescriptor)))
            {
                _deregisterForNotificationTaskCompletionSource?.TrySetResult(
                    new BleEvent(BleStatus.WrongParameter, $"WriteDescriptor failed: {characteristic.UUID}"));
            }
            return _deregisterForNotificationTaskCompletionSource.Task;
        }

        /// <summary>
        /// Callback of the Deregistration
        /// </summary>
        private void DeregisterNotifications_Callback(object sender, DroidDescriptorWriteEventArgs e)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: DeregisterNotifications_Callback: {e.Descriptor.Uuid} on Instance ID {id}");

            // Unsubscripe
            _gattCallback.DescriptorWriteEvent -= DeregisterNotifications_Callback;

            var bleStatus = GetBleStatusFromGattStatus((int)e.Status);
            _deregisterForNotificationTaskCompletionSource?.TrySetResult(new BleEvent(bleStatus, nameof(DeregisterNotification), (BleGattStatus)e.Status));
        }

        /// <summary>
        /// A peripheral's status.
        /// </summary>
        public PeripheralStatus CurrentStatus
        {
            get
            {
                // Correspondence between [GattConnectionState](https://github.com/xamarin/Mono.Android/blob/d5cd3cea76fd388c07df7f8e741c25b91592c38e/src/Mono.Android/Android.Bluetooth/GattConnectionState.cs) and [PeripheralStatus]
                if ((GATT?.Device) != null)
                {
                    // Queried from the system on every access rather than cached. It reflects the
                    // stack's current view, which can already differ from the event being handled.
                    var state = _btManager.GetConnectionState(GATT.Device, ProfileType.Gatt);
                    return GetPeripheralStatusFromProfileState(state);
                }
                // Undefined until a connection attempt has produced a GATT object.
                return PeripheralStatus.Undefined;
            }
        }


        /// <summary>
        /// Several native codes map to the same library value, so the mapping cannot be reversed.
        /// Where BleEvent is given eventArgs.Status, the raw code travels along with it.
        /// </summary>
        public static BleStatus GetBleStatusFromGattStatus(int status)
        {
            var result = BleStatus.Success;
            // Correspondence between [GattStatus](https://github.com/xamarin/Mono.Android/blob/d5cd3cea76fd388c07df7f8e741c25b91592c38e/src/Mono.Android/Android.Bluetooth/GattStatus.cs) and [BLEStatus]
            switch ((BleGattStatus)status)
            {
                case BleGattStatus.Success:
                    result = BleStatus.Success;
                    break;
                case BleGattStatus.InvalidHandle:
                    result = BleStatus.NotFound;
                    break;
                case BleGattStatus.ReadNotPermit:
                    result = BleStatus.UnsupportedOperation;
                    break;
                case BleGattStatus.WriteNotPermit:
                    result = BleStatus.UnsupportedOperation;
                    break;
                case BleGattStatus.InvalidPdu:
                    result = BleStatus.InvalidData;
                    break;
                case BleGattStatus.InsufficientAuthentication:
                    result = BleStatus.AuthenticationFailed;
                    break;
                case BleGattStatus.RequestNotSupported:
                    result = BleStatus.UnsupportedOperation;
                    break;
                case BleGattStatus.InvalidOffset:
                    result = BleStatus.InvalidAttribute;
                    break;
                case BleGattStatus.InsufficientAuthorization:
                    result = BleStatus.Unauthorized;
                    break;
                case BleGattStatus.PrepareQueueFull:
                    result = BleStatus.QueueFull;
                    break;
                case BleGattStatus.NotFound:
                    result = BleStatus.NotFound;
                    break;
                case BleGattStatus.NotLong:
                    result = BleStatus.UnsupportedOperation;
                    break;
                case BleGattStatus.InsufficientKeySize:
                    result = BleStatus.EncryptionFailed;
                    break;
                case BleGattStatus.InvalidAttributeLength:
                    result = BleStatus.InvalidAttribute;
                    break;
                case BleGattStatus.UnlikelyError:
                    result = BleStatus.UnlikelyError;
                    break;
                case BleGattStatus.InsufficientEncryption:
                    result = BleStatus.EncryptionFailed;
                    break;
                case BleGattStatus.InsufficientResources:
                    result = BleStatus.InsufficientResources;
                    break;
                case BleGattStatus.DatabaseOutOfSync:
                    result = BleStatus.DatabaseError;
                    break;
                case BleGattStatus.ConnectionTerminatedPeerUser:
                    result = BleStatus.InvalidAttribute;
                    break;
                case BleGattStatus.Internal:
                    result = BleStatus.ConnectionFailed;
                    break;
                case BleGattStatus.WrongState:
                    result = BleStatus.UnlikelyError;
                    break;
                case BleGattStatus.DatabaseFull:
                    result = BleStatus.DatabaseError;
                    break;
                case BleGattStatus.Busy:
                    result = BleStatus.DeviceBusy;
                    break;
                case BleGattStatus.Error:
                    result = BleStatus.Unknown;
                    break;
                case BleGattStatus.AuthFail:
                    result = BleStatus.AuthenticationFailed;
                    break;
                case BleGattStatus.ConnectionCongested:
                    result = BleStatus.Unknown;
                    break;
                case BleGattStatus.Failure:
                    result = BleStatus.ConnectionFailed;
                    break;
                // Any value without a case, including values BleGattStatus does not define,
                // becomes ConnectionFailed.
                default:
                    result = BleStatus.ConnectionFailed;
                    break;
            }
            return result;
        }

        private void NotifyCharacteristicChanged(BluetoothGattCharacteristic characteristic)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: NotifyCharacteristicChanged: {characteristic.Uuid} on Instance ID {id}");

            // The value is read on the callback thread before handlers are invoked.
            var args = new OnNativeCharacteristicChangedEventArgs(this, GuidParser.Parse(characteristic.Uuid.ToString()), characteristic.GetValue());
            CharacteristicChanged?.Invoke(this, args);
        }

        private bool IsConnected()
        {
            // A GATT object alone is not enough; BluetoothManager must also report Connected.
            if ((GATT != null) && (CurrentStatus == PeripheralStatus.Connected))
            {
                return true;
            }
            return false;
        }

        public PeripheralStatus GetPeripheralStatusFromProfileState(ProfileState state)
        {
            switch (state)
            {
                case ProfileState.Disconnected:
                    return PeripheralStatus.Disconnected;
                case ProfileState.Connecting:
                    return PeripheralStatus.Connecting;
                case ProfileState.Connected:
                    return PeripheralStatus.Connected;
                case ProfileState.Disconnecting:
                    return PeripheralStatus.Disconnecting;
                // Any ProfileState outside the four known ones maps to Unknown.
                default:
                    return PeripheralStatus.Unknown;
            }
        }

        private void _gattCallback_ConnectionStateChangedEvent(object sender, DroidConnectionStateChangedEventArgs e)
        {
            BleLogger.Debug($"{this} {DbgUtil.Now()} :: _gattCallback_ConnectionStateChangedEvent: {e.NewState} " +
                $"Status: {e.Status} BondState: {_device?.BondState} on Instance ID {id}");

            _previousStatus = CurrentStatus;

            if (e.Status == GattStatus.Success)
            {
                var bond = _device.BondState;
                if (e.NewState == ProfileState.Disconnected)
                {
                    // On disconnect, listeners are notified before OnDisconnectedSuccess. They see
                    // the change before a hard disconnect disposes the object and before the
                    // Disconnect task completes.
                    this.ConnectionStateChanged?.Invoke(this, new OnConnectionStateChangedEventArgs(CurrentStatus));
                    this.OnDisconnectedSuccess(e);
                    return;
                }

                if (e.NewState == ProfileState.Connected)
                {
                    // On connect the order is reversed: the Connect task completes first, then
                    // listeners are notified. RunContinuationsAsynchronously keeps the awaiting
                    // caller from running inline here.
                    this.OnConnected(e);

                    // Notify about status update to peripheral connection status
                    this.ConnectionStateChanged?.Invoke(this, new OnConnectionStateChangedEventArgs(CurrentStatus));
                }
            }

            else
            {
                // In any case we need to send disconnect notification in case there was an error while connect e.g. LinkLayer encryption is not finished.
                // In case of e.g. 133 error then previous status will be Connecting! 
                this.OnConnectionError(e.Status);
                if (e.NewState == ProfileState.Disconnected)
                {
                    _disConnectTaskCompletionSource?.TrySetResult(new BleEvent(GetBleStatusFromGattStatus((int)e.Status), "Disconnected", (BleGattStatus)e.Status));
                }
                // OnConnectionError is not awaited, so this event can fire before its disconnect
                // handling has finished.
                ConnectionStateChanged?.Invoke(this, new OnConnectionStateChangedEventArgs(CurrentStatus));
            }
        }

        private void _gattCallback_CharacteristicChangedEvent(object sender, DroidCharacteristicChanagedEventArgs e)
        {
            BleLogger.Debug($"{DbgUtil.Now()} :: _gattCallback_CharacteristicChangedEvent: {e.Characteristic.Uuid} on Instance ID {id}");

            NotifyCharacteristicChanged(e.Characteristic);
        }

        #region Not Implemented

        public void ReadDescriptor(Guid descriptorUuid, int timeoutMs)
        {
            throw new NotSupportedException();
        }

        public List<IBLEService> GetServices()
        {
            return this.GetSupportedGattServices();
        }

        private GattConnectionPriority GetDroidConnectionPriority(ConnectionPriority connectionPriority)
        {
            switch (connectionPriority)
            {
                case ConnectionPriority.Low:
                    return GattConnectionPriority.LowPower;
                case ConnectionPriority.Medium:
                    return GattConnectionPriority.Balanced;
                case ConnectionPriority.High:
                    return GattConnectionPriority.High;
                default:
                    throw new ArgumentException();
            }
        }

        public bool RequestConnectionPriority(ConnectionPriority connectionPriority)
        {
            // Blocks the caller for 1000 ms. Returns false when no GATT exists. True only means
            // the request was submitted.
            Thread.Sleep(_peripheralDelay * 2);
            return GATT?.RequestConnectionPriority(GetDroidConnectionPriority(connectionPriority)) ?? false;
        }

        public bool RequestMTU(int mtu)
        {
            Thread.Sleep(_peripheralDelay * 2);
            // Returns false when no GATT exists. True only means the MTU request was submitted,
            // not that the size was accepted.
            return GATT?.RequestMtu(mtu) ?? false;
        }

        #endregion
    }
}
