/*
 * Connects the app to Bluetooth glucose meters through the TalreDex SDK and turns the records they
 * send into timed glucose readings for shared code. InitSession starts the SDK session for a user,
 * stores the accepted mg/dL range and registers this object as the session listener. Connect pairs
 * a peripheral when it requires pairing, and EnsurePassiveReading hands paired peripherals to the
 * passive reading manager. Incoming records reach ProcessRecords, which gathers them for ten
 * seconds under a lock before raising one OnReadingsParsed event per batch. Status changes are
 * reported through OnStatusUpdate, and Bluetooth permissions are checked and requested against the
 * current activity.
 */
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using LANBEREX.Common.Droid;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Services.Alerts.Droid;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Models.ThirdParties;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Model.Logging;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalreDex.Android;
using TalreDex.Android.BLE;
using TalreDex.Android.Record;
using Xamarin.Essentials;
using Pelnoro.Droid.Services;
using Java.Lang;


[assembly: Xamarin.Forms.Dependency(typeof(CaldaraNativeService))]
namespace Pelnoro.Droid.Services
{
    /// <summary>
    /// Registered as the Xamarin.Forms dependency for ICaldaraNativeService, and it derives from
    /// Java.Lang.Object so the SDK can call it back as a session listener.
    /// </summary>
    public class CaldaraNativeService : Java.Lang.Object, ISessionListener, ICaldaraNativeService
    {
        #region declarations

        /// <summary>
        /// Can be null; the members below reach it with ?. so a missing logger only drops log
        /// entries, though OnPeripheralDiscovered calls it directly.
        /// </summary>
        public IErrorHandler Logger { get; set; }


        /// <summary>
        /// Persistent notification built on API 26 and later. It is created once and reused until
        /// RemoveFromPassiveReading cancels it and sets this back to null.
        /// </summary>
        private Android.App.Notification _notification;

        private readonly int NOTIFICATION_ID = 1000;

        private BluetoothAdapter _bluetoothAdapter;

        /// <summary>
        /// True while a batch window is open. Read and written only under _readingsLock.
        /// </summary>
        private bool _IsDataQueueStart;
        /// <summary>
        /// Length of a batch window: ProcessRecords collects records for this long before the batch
        /// is raised.
        /// </summary>
        private const int _DataQueueWaitMS = 10_000;
        /// <summary>
        /// The open batch. It gets a new list when a window opens, and InvokeReadingsWait passes
        /// the old list on when the window closes.
        /// </summary>
        private List<(BDQuantity, DateTimeOffset)> _readings;
        /// <summary>
        /// Guards _IsDataQueueStart and _readings, which are touched both by SDK callback threads
        /// and by the background wait task.
        /// </summary>
        private readonly object _readingsLock = new object();

        /// <summary>
        /// Together with the interval below this bounds WaitForBluetooth to five sleeps of 200,
        /// 400, 600, 800 and 1000 ms, about 3 s in all.
        /// </summary>
        private const int MaxPairingRetries = 5;

        private const int PairingRetryIntervalInMilliseconds = 200;

        /// <summary>
        /// Passed to RequestPermissions in UpdateBLEStatus and matched again in
        /// OnRequestPermissionsResult so results of other requests are ignored.
        /// </summary>
        public const int PERMISSION_REQUEST_CODE = 199;
        /// <summary>
        /// Accepted glucose range in mg/dL, set by InitSession and read by ProcessRecords and
        /// ParseReading.
        /// </summary>
        private LogDataInputRange _bgInputRangeMgdl;
        #endregion

        #region events

        /// <summary>
        /// Raised with a status and an optional key/value pair that carries a failure reason, such
        /// as ReadingFailureReason.
        /// </summary>
        public event Action<ThirdPartyDeviceAppStatusUI, KeyValuePair<string, string>?> OnStatusUpdate;

        /// <summary>
        /// Receives one batch of readings at a time, each with a time in the device's current
        /// offset.
        /// </summary>
        public event Func<List<(BDQuantity, DateTimeOffset)>, Task> OnReadingsParsed;

        #endregion

        #region constructor, init

        public CaldaraNativeService(IErrorHandler errorHandler)
        {
            // The adapter is read once here and used by UpdateBLEStatus for every later status
            // check.
            _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

            // Links the passive manager's callbacks to this service, so it must exist before
            // passive reading starts.
            PassiveBluetoothManager.Instance.SetBluetoothListener(new PassiveBluetoothListener(this));

            Logger = errorHandler;
        }

        /// <summary>
        /// Must run before records arrive, because the range stored here is read for every record;
        /// if it is still null, ProcessRecords fails on the first record and reports ReadingFailed.
        /// Errors are logged and not rethrown.
        /// </summary>
        public void InitSession(string caldaraUserId, CaldaraOptions caldaraOptions, string caldaraUserMobileToken, LogDataInputRange bgInputRangeMgdl)
        {
            try
            {
                User caldaraUser = new User(caldaraOptions.OrgId, caldaraUserId, caldaraUserMobileToken);
                // Any running session is ended before the new user's session starts, so only one
                // user's session is active.
                if (Session.Instance != null)
                {
                    Session.Instance.EndSession();
                }
                _bgInputRangeMgdl = bgInputRangeMgdl;
                Session.Instance.StartSessionWithUser(caldaraUser);
                // The listener is set after the session starts, so DidSubmitRecord and
                // DidFailToSubmitRecord arrive at this object.
                Session.Instance.SetSessionListener(this);
            }
            catch (System.Exception e)
            {

                string message = "Caldara: error in Android native service InitSession().";
                Android.Util.Log.Error(LogSinkDroid.TAG, message + ": " + e.Message);
                Android.Util.Log.Error(LogSinkDroid.TAG, e.StackTrace);

                Logger?.LogError(this, message, e);
            }
        }
        #endregion

        #region BLE status

        /// <summary>
        /// Returns the status and raises the same value through OnStatusUpdate, except on the
        /// permission path and on errors, which return Default without raising an event.
        /// </summary>
        public ThirdPartyDeviceAppStatusUI UpdateBLEStatus()
        {
            try
            {
                // android < 23 does not need runtime permissions, API 23+ does not need this until App's target API is 23
                if (!CheckPermissions())
                {
                    Android.App.Activity topActivity = Platform.CurrentActivity;
                    // The request is answered later through OnRequestPermissionsResult; this call
                    // returns Default at once without reading the adapter.
                    topActivity.RequestPermissions(new string[] { Android.Manifest.Permission.Bluetooth, Android.Manifest.Permission.BluetoothAdmin, Android.Manifest.Permission.AccessCoarseLocation }, PERMISSION_REQUEST_CODE);
                    return ThirdPartyDeviceAppStatusUI.Default;
                }

                if (_bluetoothAdapter.IsEnabled)
                {
                    InvokeStatusUpdateEvent(ThirdPartyDeviceAppStatusUI.BluetoothON, null);
                    return ThirdPartyDeviceAppStatusUI.BluetoothON;
                }
                else
                {
                    InvokeStatusUpdateEvent(ThirdPartyDeviceAppStatusUI.BluetoothOFF, null);
                    return ThirdPartyDeviceAppStatusUI.BluetoothOFF;
                }
            }
            catch (System.Exception e)
            {
                string message = "Caldara: error in Android native service UpdateBLEStatus().";
                Android.Util.Log.Error(LogSinkDroid.TAG, message + ": " + e.Message);
                Android.Util.Log.Error(LogSinkDroid.TAG, e.StackTrace);

                Logger?.LogWarning(this, message, e);
            }

            return ThirdPartyDeviceAppStatusUI.Default;
        }
        #endregion

        #region permissions

        /// <summary>
        /// Below API 23 (M) permissions are granted at install time, so only later versions check
        /// each permission at runtime. All three must be granted for true.
        /// </summary>
        private bool CheckPermissions()
        {
            Android.App.Activity activity = Platform.CurrentActivity;
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
            {
                return true;
            }

            bool result = activity.CheckSelfPermission(Android.Manifest.Permission.Bluetooth) == Android.Content.PM.Permission.Granted;
            result = result && activity.CheckSelfPermission(Android.Manifest.Permission.BluetoothAdmin) == Android.Content.PM.Permission.Granted;
            result = result && activity.CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Granted;
            return result;
        }

        /// <summary>
        /// Arguments arrive as object and are cast to string and Permission arrays; arguments of
        /// other types throw InvalidCastException. Only the first denial is logged, and then the
        /// loop stops.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, object perms, object results)
        {
            var permissions = (string[])perms;
            var grantResults = (Android.Content.PM.Permission[])results;

            if (requestCode == PERMISSION_REQUEST_CODE)
            {
                foreach (var grant in grantResults)
                {
                    if (grant == Android.Content.PM.Permission.Denied)
                    {
                        string message = "A Permission requested by Caldara was denied.";
                        Android.Util.Log.Error(LogSinkDroid.TAG, message);
                        Logger?.LogWarning(this, message, null);
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Pairs the peripheral whose numeric id is the app's UniqueId. Convert.ToInt32 throws on a
        /// non-numeric id. A peripheral that does not require pairing returns Success without any
        /// Bluetooth traffic.
        /// </summary>
        public async Task<DevicePairingResult> Connect(ThirdPartyDeviceApp deviceApp)
        {
            // A pending attempt from an earlier call is cancelled and dropped. Tasks that ran to
            // completion or faulted are left as they are before being replaced.
            if (connectTask?.Task != null)
            {
                if(!(connectTask.Task.Status == TaskStatus.RanToCompletion || connectTask.Task.Status == TaskStatus.Faulted))
                {
                    connectTask.TrySetCanceled();
                    connectTask = null;
                }
            }
            var bleController = new BluetoothPeripheralController();
            _ = deviceApp.Status;

            var id = Convert.ToInt32(deviceApp.UniqueId);

            Android.Util.Log.Debug(LogSinkDroid.TAG, "Caldara native Android service: deviceApp.UniqueId: " + deviceApp.UniqueId);

            var peripheral = BluetoothPeripheral.GetPeripheralForID(id);

            if (peripheral == null)
            {
                throw new CaldaraException(CaldaraException.ErrorType.DeviceNotFound, string.Format("Could not obtain peripheral for ID: {0}", id))
                {
                    DeviceName = deviceApp?.Name,
                    DeviceId = deviceApp?.UniqueId
                };
            }

            // Pairing first waits on a worker thread until the controller has no operation
            // running, since WaitForBluetooth blocks with Thread.Sleep.
            if (peripheral.RequiresPairing().BooleanValue())
            {
                var waitedForBluetooth = await Task.Run(() => WaitForBluetooth(bleController));

                if (waitedForBluetooth)
                {
                    OnStatusUpdate?.Invoke(ThirdPartyDeviceAppStatusUI.Pairing, null);
                    // The listener completes this source from the SDK's callbacks; it is stored in
                    // a field so a later Connect can cancel it.
                    connectTask = new TaskCompletionSource<DevicePairingResult>();
                    var serviceInitiatedPairingRequest = bleController.PairPeripheral(peripheral, new MyPairingListener(this, connectTask));

                    // A false return means the controller did not start pairing. The pending
                    // source is cancelled and cleared, and FailedToStart is returned without
                    // waiting.
                    if (!serviceInitiatedPairingRequest)
                    {
                        try
                        {
                            connectTask.TrySetCanceled();
                        }
                        catch (System.Exception e)
                        {
                            throw new CaldaraException(CaldaraException.ErrorType.Unknown, "Could not cancel previous connect task", e)
                            {
                                DeviceName = deviceApp?.Name,
                                DeviceId = deviceApp?.UniqueId
                            };
                        }

                        connectTask = null;

                        return new DevicePairingResult(DevicePairingResult.StatusCode.FailedToStart);
                    }

                    // The caller waits for the listener's result, bounded by WithTimeout with 61
                    // seconds.
                    return await connectTask.Task.WithTimeout(TimeSpan.FromSeconds(61));
                }
                else
                {
                    throw new CaldaraException(CaldaraException.ErrorType.Unknown, "Tried to wait until no Bluetooth operation was in progress in order to pair but could not do so.")
                    {
                        DeviceName = deviceApp?.Name,
                        DeviceId = deviceApp?.UniqueId
                    };
                }
            }

            return new DevicePairingResult(DevicePairingResult.StatusCode.Success);
        }

        /// <summary>
        /// Polls at most MaxPairingRetries times with growing sleeps and then checks the controller
        /// once more, so the result is true whenever it went idle, even on the last check.
        /// </summary>
        private bool WaitForBluetooth(BluetoothPeripheralController bleController)
        {
            int numOfWaits = 0;
            while (bleController.OperationInProgress() && numOfWaits < MaxPairingRetries)
            {
                numOfWaits++;

                Java.Lang.Thread.Sleep(numOfWaits * PairingRetryIntervalInMilliseconds); // wait incrementally longer times
            }

            return !bleController.OperationInProgress();
        }
        private TaskCompletionSource<DevicePairingResult> connectTask;
        /// <summary>
        /// Bridges SDK pairing callbacks to the TaskCompletionSource made in Connect. The TrySet
        /// calls do nothing if the source was already completed or cancelled.
        /// </summary>
        public class MyPairingListener : Java.Lang.Object, IBluetoothPeripheralControllerListener
        {
            private TaskCompletionSource<DevicePairingResult> _connectCompletionSource;

            private CaldaraNativeService _service;

            public MyPairingListener(CaldaraNativeService service, TaskCompletionSource<DevicePairingResult> connectCompletionSource)
            {
                _service = service;
                _connectCompletionSource = connectCompletionSource;
            }

            /// <summary>
            /// On success the service's passive set becomes just this peripheral, since
            /// EnsurePassiveReading builds the set from the ids it is given, and Connected is
            /// raised after the task completes.
            /// </summary>
            public bool OnSuccess(BluetoothPeripheralController controller, BluetoothPeripheral peripheral, IList<BaseRecord> records)
            {
                string message = peripheral.Name + ", Pairing Successful.";
                Android.Util.Log.Info(LogSinkDroid.TAG, message);

                _connectCompletionSource?.TrySetResult(new DevicePairingResult(DevicePairingResult.StatusCode.Success));

                _service.Logger?.LogInfo(this, message);

                _service.EnsurePassiveReading(new List<int> { peripheral.PeripheralID });

                _service.OnStatusUpdate?.Invoke(ThirdPartyDeviceAppStatusUI.Connected, null);

                return false;
            }

            public void OnFail(BluetoothPeripheralController controller, BluetoothPeripheral peripheral, BluetoothError error)
            {
                var message = peripheral.Name + ", Pairing failed: " + error.Message;
                Android.Util.Log.Error(LogSinkDroid.TAG, message);

                if (_connectCompletionSource != null)
                {
                    // Communication failures and timeouts are reported as Timeout,
                    // pairing failure or cancellation as PinFailure, and any other error as
                    // UnknownError.
                    if (error == BluetoothError.CommunicationFailure || error == BluetoothError.ConnectionTimeout)
                    {
                        _connectCompletionSource?.TrySetResult(new DevicePairingResult(DevicePairingResult.StatusCode.Timeout));
                    }
                    else if (error == BluetoothError.PairingFailure || error == BluetoothError.Cancelled)
                    {
                        _connectCompletionSource?.TrySetResult(new DevicePairingResult(DevicePairingResult.StatusCode.PinFailure));
                    }
                    else
                    {
                        _connectCompletionSource?.TrySetResult(new DevicePairingResult(DevicePairingResult.StatusCode.UnknownError));
                    }
                }

                _service.Logger?.LogWarning(this, message);
            }

            /// <summary>
            /// Reports only that the controller found the peripheral; pairing is not yet finished
            /// at this point.
            /// </summary>
            public void OnPeripheralDiscovered(BluetoothPeripheralController controller, BluetoothPeripheral peripheral)
            {
                var message = peripheral.Name + " OnPeripheralDiscovered()";
                Android.Util.Log.Info(LogSinkDroid.TAG, message);
                _service.Logger.LogInfo(this, message); 
                _service.OnStatusUpdate?.Invoke(ThirdPartyDeviceAppStatusUI.Found, null);
            }
        }

        #region session listener

        /// <summary>
        /// Failed submissions are only logged, and the record does not reach ProcessRecords.
        /// </summary>
        public void DidFailToSubmitRecord(BaseRecord record, Java.Lang.Error error)
        {
            string message = "DidFailToSubmitRecord, " + error.Message + ", " + error.StackTrace;
            Android.Util.Log.Error(LogSinkDroid.TAG, message);
            Logger?.LogWarning(this, message, null);
        }

        /// <summary>
        /// Each record the session submits goes through ProcessRecords with no peripheral, so it
        /// joins the current ten-second batch like passively read records.
        /// </summary>
        public void DidSubmitRecord(BaseRecord record)
        {
            string message = $"DidSubmitRecord, {record.Timestamp}, {record.Source}";
            Logger?.LogInfo(this, message, null);
            ProcessRecords(null, new List<BaseRecord> { record });
        }
        #endregion

        /// <summary>
        /// A null or empty list turns passive reading off. Otherwise the passive set is replaced by
        /// the peripherals for the given ids, not merged with the existing one. Errors are logged
        /// only.
        /// </summary>
        public void EnsurePassiveReading(List<int> deviceIds)
        {
            try
            {
                if (deviceIds is null || !deviceIds.Any())
                {
                    PassiveBluetoothManager.Instance.PassivePeripherals = null;
                    Logger?.LogInfo(this, "Shutting off passive Bluetooth reading.");
                    return;
                }

                var ids = deviceIds.ToHashSet();

                var peripherals = PassiveBluetoothManager.Instance.PassivePeripherals?.ToHashSet();

                peripherals = ids.Select(id => BluetoothPeripheral.GetPeripheralForID(id)).ToHashSet();

                // Android 8.0 (API 26) and later require a notification for a foreground service,
                // so the manager is given the notification and asked to prefer a foreground
                // service; older versions take the set directly.
                if((int)Android.OS.Build.VERSION.SdkInt >= 26)
                {
                    // The notification is built once through the app's notification platform with
                    // NOTIFICATION_ID and then reused on later calls.
                    if(_notification is null)
                    {
                        var context = Platform.CurrentActivity ?? Android.App.Application.Context;
                        var notificationPlatform = IoCRegistry.Locate<INotificationPlatform>(true, false) as NotificationPlatformDroid;

                        NotificationEventArgs notificationArgs = new NotificationEventArgs()
                        {
                            Action = NotificationEventAction.CreateNew,
                            Category = "persistent",
                            When = DateTimeOffset.Now,
                            CloseOnClick = false,
                            Id = NOTIFICATION_ID,
                            ShowTimeStamp = false,
                            Message = AppResources.ForegroundNotification,
                            NavigationTarget = typeof(DashboardHomeViewModel),
                            NavigationDataBundle = new Dictionary<string, string> { { "source", "persistant" } }
                        };

                        _notification = notificationPlatform.Notify(context, notificationArgs);
                    }

                    var notificationParam = new TalreDex.Android.NotificationParams(NOTIFICATION_ID, _notification);

                    PassiveBluetoothManager.Instance.SetPassivePeripherals(peripherals, notificationParam);
                    PassiveBluetoothManager.Instance.SetPreferForegroundService(true);
                }
                else
                {
                    PassiveBluetoothManager.Instance.PassivePeripherals = peripherals;
                }
            }
            catch(System.Exception e)
            {
                Logger?.LogError(this, "Could not enable passive reading.", e);
            }
        }

        public void InvokeStatusUpdateEvent(ThirdPartyDeviceAppStatusUI status, KeyValuePair<string, string>? message)
        {
            OnStatusUpdate?.Invoke(status, message);
        }

        /// <summary>
        /// The Task returned by the handler is not awaited, so this returns once the handler
        /// yields.
        /// </summary>
        public void InvokeReadingsParsedEvent(List<(BDQuantity, DateTimeOffset)> readings)
        {
            OnReadingsParsed?.Invoke(readings);
        }

        /// <summary>
        /// Removes the first peripheral with the given id. If others remain, the set is reassigned
        /// as a de-duplicated array, the notification is cancelled by tag and NOTIFICATION_ID, and
        /// _notification is cleared so EnsurePassiveReading builds a new one next time. If none
        /// remain, passive reading is turned off.
        /// </summary>
        public void RemoveFromPassiveReading(int deviceId)
        {
            var peripherals = PassiveBluetoothManager.Instance.PassivePeripherals;
            if (peripherals is null)
            {
                return;
            }

            var peripheral = peripherals.FirstOrDefault(p => p.PeripheralID == deviceId);

            if (peripheral is not null)
            {
                peripherals.Remove(peripheral);

                if(peripherals.Any())
                {
                    PassiveBluetoothManager.Instance.PassivePeripherals = peripherals.ToHashSet().ToArray();
                    var context = Platform.CurrentActivity ?? Android.App.Application.Context;
                    Android.App.NotificationManager notificationManager = (Android.App.NotificationManager)context.GetSystemService(Context.NotificationService);
                    notificationManager.Cancel("persistant", NOTIFICATION_ID);
                    _notification = null;
                }
                else
                {
                    PassiveBluetoothManager.Instance.PassivePeripherals = null;
                }
            }
        }

        #region parse records and send status events when ready

        /// <summary>
        /// Runs on a pool thread: blocks for the window and then, under the lock, closes the window
        /// and takes the collected list. Records that arrive after this go into a new list with a
        /// new wait. For example, records at 0 s, 3 s and 8 s are raised together at about 10 s,
        /// and a record at 12 s starts a batch raised at about 22 s.
        /// </summary>
        private void InvokeReadingsWait()
        {
            Task.Delay(_DataQueueWaitMS).Wait();

            List<(BDQuantity, DateTimeOffset)> readings;
            lock (_readingsLock)
            {
                _IsDataQueueStart = false;
                readings = _readings;
            }

            // An empty batch, for example when every record was out of range, is only logged, and
            // no event is raised.
            if (readings.Any())
            {
                InvokeReadingsParsedEvent(readings);
            }
            else
            {
                Android.Util.Log.Warn(LogSinkDroid.TAG,$"InvokeReadingsWait | No Readings");
            }
        }

        /// <summary>
        /// Null records raise ReadingFailed at once. Otherwise the first call in a window opens a
        /// new batch and starts InvokeReadingsWait, and each record then adds its reading to that
        /// batch while the lock is held.
        /// </summary>
        public void ProcessRecords(BluetoothPeripheral peripheral, IList<BaseRecord> records)
        {
            Android.Util.Log.Info(LogSinkDroid.TAG, $"ProcessRecords() - peripheral {peripheral?.Name ?? "<no device name available>"}");
            if (records is null)
            {
                Android.Util.Log.Warn(LogSinkDroid.TAG, "Caldara Android: records extracted from notification are null.");
                Logger?.LogWarning(this, "Caldara Android: records extracted from notification are null.");
                InvokeStatusUpdateEvent(ThirdPartyDeviceAppStatusUI.ReadingFailed, new KeyValuePair<string, string>("ReadingFailureReason", "Data obtained to parse from meter is empty"));
                return;
            }

            try
            {
                Android.Util.Log.Debug(LogSinkDroid.TAG, $"In ParseRecords(), about to parse readings");

                lock (_readingsLock)
                {
                    if (!_IsDataQueueStart)
                    {
                        _IsDataQueueStart = true;
                        _readings = new List<(BDQuantity, DateTimeOffset)>();
                        Task.Run(() => InvokeReadingsWait());
                    }

                    foreach (var record in records)
                    {
                        // The value is shown in mg/dL, put in current-culture decimal form and
                        // parsed; a failed parse leaves 0, which is skipped like any value below
                        // Min. The cast to Diabetes throws for other record types, and the catch
                        // then reports ReadingFailed while readings already added stay in the
                        // batch.
                        _ = double.TryParse(((Diabetes)record).GetBloodGlucoseWithUnit(Unit.Glucose.Mgdl)?.ToString().TranslateDotSeperatedDecimalString(CultureInfo.CurrentCulture), NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out double parsedGlucoseMgdl);
                        // Values outside the stored range are dropped here, not clamped. With a
                        // range of 20 to 600, a value of 650 is logged and skipped.
                        if (parsedGlucoseMgdl < _bgInputRangeMgdl.Min || parsedGlucoseMgdl > _bgInputRangeMgdl.Max)
                        {
                            Logger?.LogInfo(this, $"Out of range value detected: {parsedGlucoseMgdl}. Skipping.");
                            continue;
                        }
                        (BDQuantity reading, DateTimeOffset timeUtc) = ParseReading(record as Diabetes);
                        _readings.Add((reading, timeUtc));
                    }
                }

            }
            catch (System.Exception e)
            {
                string message = $"{peripheral?.Name ?? "<no device name available>"}, Error parsing records.";
                Android.Util.Log.Error(LogSinkDroid.TAG, message + ": " + e.Message);
                Android.Util.Log.Error(LogSinkDroid.TAG, e.StackTrace);

                Logger?.LogError(this, message, e);

                InvokeStatusUpdateEvent(ThirdPartyDeviceAppStatusUI.ReadingFailed, new KeyValuePair<string, string>("ReadingFailureReason", "Could not parse data obtained from meter")); 
            }
        }

        /// <summary>
        /// Throws ArgumentException when the value cannot be parsed as a decimal. Values outside
        /// the range are clamped to its bounds, so with a range of 20 to 600 a value of 650 becomes
        /// 600.
        /// </summary>
        private (BDQuantity, DateTimeOffset) ParseReading(Diabetes record)
        {
            Android.Util.Log.Debug(LogSinkDroid.TAG, $"In ParseReading");
            decimal bgValueMgdl = default;
            var minAllowedReading = (decimal)_bgInputRangeMgdl.Min;
            var maxAllowedReading = (decimal)_bgInputRangeMgdl.Max;

            var bgString = record?.GetBloodGlucoseWithUnit(Unit.Glucose.Mgdl)?.ToString().TranslateDotSeperatedDecimalString(CultureInfo.CurrentCulture);
            if (!(bgString?.TryGetCultureSpecificDecimalSeparator(out bgValueMgdl, CultureInfo.CurrentCulture) ?? false))
            {
                throw new ArgumentException($"Could not parse BloodGlucose value to decimal: {record?.BloodGlucose?.ToString()}");
            }
            else
            {
                if (bgValueMgdl < minAllowedReading)
                {
                    bgValueMgdl = minAllowedReading;
                }
                else if (bgValueMgdl > maxAllowedReading)
                {
                    bgValueMgdl = maxAllowedReading;
                }
            }

            // The SDK timestamp is in Unix milliseconds and gives a UTC offset. It is moved to the
            // device's current offset without changing the instant, so 10:00 +00:00 becomes 12:00
            // +02:00.
            var timeOffset = DateTimeOffset.FromUnixTimeMilliseconds(record.Timestamp.Time);
            timeOffset = timeOffset.ToOffset(DateTimeOffset.Now.Offset);

            return (new BDQuantity(bgValueMgdl, UnitOfMeasure.MilligramsPerDeciliter), timeOffset);
        }
        #endregion
    }
}
