/*
 * Connects a Bluetooth glucose meter through the native bridge ICaldaraNativeService and stores
 * the readings it reports. The constructor subscribes to the bridge's status and readings events.
 * Connect records the device app and user document, runs InitSession so that a remote user id and
 * mobile token exist before native pairing, and registers the meter with DeviceManager on success.
 * Status events update the UI, mark the shared _thirdPartyDeviceApp as connected and send
 * analytics through TrackInsights. Readings events go to SaveReadings, which finds or creates a
 * GlucoseEventDevice document and saves the values. Remove confirms with the user and then calls
 * Disconnect, which shows the forget-device dialog and drops the device from passive reading;
 * Dispose detaches both event handlers.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.BLE.Mobile.Integration.Model;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Models.ThirdParties;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.Logging;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    /// <summary>
    /// Device service for a glucose meter paired through Caldara; native readings and status events
    /// arrive through handlers attached in the constructor and detached in Dispose.
    /// </summary>
    public class CaldaraDeviceService : DevicesAndAppsServiceBase, IDeviceService
    {
        private readonly ICaldaraNativeService _caldaraNativeService;
        private readonly ICaldaraService _caldaraService;
        /// <summary>
        /// Shared registry of connected devices: Connect adds the meter only when no BGM entry is
        /// registered yet, and Remove unregisters it.
        /// </summary>
        private IDeviceManager DeviceManager;
        private IMessageQueue _messageQueue;
        private IThreadService _threadService;
        private IBLEDialogProvider _bleDialogProvider;
        private IBDNavigationService _navigationService;
        private INotificationService _notificationService;
        /// <summary>
        /// Located anew on every read, unlike the services below, which are located once on first
        /// read and then cached in their backing fields.
        /// </summary>
        private IBGEventDataService _bgEventDataService => IoCRegistry.Locate<IBGEventDataService>();
        protected IMessageQueue MessageQueue => _messageQueue ?? (_messageQueue = IoCRegistry.Locate<IMessageQueue>());
        protected IThreadService ThreadService => _threadService ?? (_threadService = IoCRegistry.Locate<IThreadService>());
        protected IBLEDialogProvider BleDialogProvider => _bleDialogProvider ?? (_bleDialogProvider = IoCRegistry.Locate<IBLEDialogProvider>());
        protected IBDNavigationService NavigationService => _navigationService ?? (_navigationService = IoCRegistry.Locate<IBDNavigationService>());
        protected INotificationService NotificationService => _notificationService ?? (_notificationService = IoCRegistry.Locate<INotificationService>());
        /// <summary>
        /// Device app shared by the event handlers: Connect and Disconnect set it, and SaveReadings
        /// falls back to GetDevice when it is null. The Connected branch of OnStatusUpdateUI writes
        /// its Status, so that branch needs Connect to have run first.
        /// </summary>
        private ThirdPartyDeviceApp _thirdPartyDeviceApp;
        /// <summary>
        /// User document loaded by Connect, or lazily by SaveReadings when readings arrive first;
        /// it is passed to any new GlucoseEventDevice document.
        /// </summary>
        private IdmUser _idmUser;
        public override ThirdPartySupportedDevicesApps Type => ThirdPartySupportedDevicesApps.BGM;

        /// <summary>
        /// The two subscriptions make the native service hold delegates to this instance, so the
        /// instance stays reachable and keeps receiving events until Dispose removes them.
        /// </summary>
        public CaldaraDeviceService(IErrorHandler errorHandler, ICaldaraNativeService caldaraNativeService,
            ICaldaraService caldaraService,
            IDeviceManager deviceManager)
            : base(errorHandler)
        {
            _caldaraNativeService = caldaraNativeService;
            _caldaraService = caldaraService;
            DeviceManager = deviceManager;

            _caldaraNativeService.OnStatusUpdate += OnStatusUpdateUI;
            _caldaraNativeService.OnReadingsParsed += SaveReadings;
        }

        /// <summary>
        /// Ignores deviceApp and reports the native layer's current Bluetooth state.
        /// </summary>
        public override ThirdPartyDeviceAppStatusUI UpdateStatus(ThirdPartyDeviceApp deviceApp)
        {
            return _caldaraNativeService.UpdateBLEStatus();
        }

        /// <summary>
        /// Ensures the user has a live Caldara account, provisioning and storing a new one when
        /// needed, then starts the native session with its user id and mobile token.
        /// </summary>
        public async Task InitSession()
        {
            // Filled from the provisioning JSON after the stored data has been checked or
            // replaced.
            string caldaraUserId, talreDexUserToken;

            UserLookup userLookup = await UserProfileService.GetUserLookup();
            // Without a lookup there is no stored provisioning data to check, so this is reported
            // as a LicenseValidation failure.
            if (userLookup == null)
            {
                throw new CaldaraException(CaldaraException.ErrorType.LicenseValidation,
                    "UserLookup is null");
            }

            var caldaraUserProvisionData = userLookup.CaldaraUserProvision;

            // A new user is provisioned when nothing is stored or when the remote check rejects
            // the stored data. IsCaldaraUserValid returns true on an HttpRequestException, so
            // while offline the stored data is kept and no provisioning is attempted.
            if (string.IsNullOrWhiteSpace(caldaraUserProvisionData) ||
                !await _caldaraService.IsCaldaraUserValid(caldaraUserProvisionData))
            {
                try
                {
                    //the user provisioning response contains a mobile access token and a user ID for future requests 
                    caldaraUserProvisionData = await _caldaraService.ProvisionUser();
                }
                catch (Exception exception)
                {
                    // Provisioning errors are logged and rethrown as LicenseValidation with the
                    // original as the inner exception, so Connect stops before native pairing.
                    const string errorMessage = "Could not provision Caldara user.";
                    errorHandler.LogError(this, errorMessage, exception);
                    throw new CaldaraException(CaldaraException.ErrorType.LicenseValidation, errorMessage, exception);
                }

                // An empty or whitespace response is treated the same as a failed request.
                if (string.IsNullOrWhiteSpace(caldaraUserProvisionData))
                {
                    throw new CaldaraException(CaldaraException.ErrorType.LicenseValidation,
                        "CaldaraDeviceService: Caldara user provision response was empty.");
                }

                try
                {
                    // Persisting the new data lets later sessions reuse this user instead of
                    // provisioning again.
                    await UserProfileService.UpdateCaldaraUserProvision(caldaraUserProvisionData);
                }
                catch (Exception storeException)
                {
                    // The lookup id is attached to the exception's Data so that the logged error
                    // identifies the user record.
                    storeException.Data.Add("IdmUser.Id", userLookup.Id);
                    errorHandler.LogError(
                        this,
                        "CaldaraDeviceService: Failed to save Caldara user provisioning data to IdmUser.",
                        storeException);
                    // Returns normally after a failed save. The native session is then not
                    // started, and no exception reaches Connect, which goes on to native pairing.
                    return;
                }
            }

            (caldaraUserId, talreDexUserToken) =
                _caldaraService.GetCaldaraUserIdAndMobileToken(caldaraUserProvisionData);

            // Both values must be non-blank. GetCaldaraUserIdAndMobileToken maps a missing id or
            // token to an empty string, and that case ends here as a NullReferenceException.
            if (string.IsNullOrWhiteSpace(caldaraUserId))
            {
                throw new NullReferenceException("CaldaraDeviceService: caldaraUserId is null or empty.");
            }

            if (string.IsNullOrWhiteSpace(talreDexUserToken))
            {
                throw new NullReferenceException("CaldaraDeviceService: talreDexUserToken is null or empty.");
            }

            // The options and the blood glucose input range are read from app configuration on
            // each call and go to the native session with the user id and token.
            var caldaraOptions = ConfigBuilder.GetAppConfiguration()
                .GetJson<CaldaraOptions>("appconfiguration-caldara-options");
            var bgInputRange = ConfigBuilder.GetAppConfiguration()
                .GetJson<LogDataInputRange>("blood-glucose-input-range");
            _caldaraNativeService.InitSession(caldaraUserId, caldaraOptions, talreDexUserToken, bgInputRange);
        }

        /// <summary>
        /// Handler for the native OnStatusUpdate event; because it is async void, the event
        /// invocation does not wait for base.Connect to finish.
        /// </summary>
        private async void OnStatusUpdateUI(ThirdPartyDeviceAppStatusUI statusUI,
            KeyValuePair<string, string>? extraPropertyData)
        {
            // The UI status is raised first, for every status, before any connected state is
            // persisted.
            OnStatusUpdateEvent(statusUI);

            // Only Connected changes stored state: the shared device app is marked connected and
            // saved through the base Connect. Every status then reaches TrackInsights, which
            // ignores statuses it has no action for.
            if (statusUI == ThirdPartyDeviceAppStatusUI.Connected)
            {
                _thirdPartyDeviceApp.Status = ThirdPartyDeviceAppStatus.Connected;
                await base.Connect(_thirdPartyDeviceApp);
            }

            TrackInsights(statusUI, extraPropertyData);
        }

        /// <summary>
        /// The device app and user are stored before InitSession and the native Connect because the
        /// event handlers read them. An exception from InitSession propagates and skips pairing.
        /// </summary>
        public override async Task<DevicePairingResult> Connect(ThirdPartyDeviceApp deviceApp)
        {
            _thirdPartyDeviceApp = deviceApp;
            _idmUser = await UserProfileService.GetUserDoc();
            await InitSession();

            // Call to native service.
            var pairingResult = await _caldaraNativeService.Connect(deviceApp);

            //Connect device if result is success.Caldara handle connexion by himself.
            if (pairingResult?.Status == DevicePairingResult.StatusCode.Success)
            {
                // On success the app is mapped to a device model whose DeviceService is this
                // instance, so the registered entry routes back to this service.
                var MappedDevice = DeviceExtensions.ToDeviceModel(deviceApp);
                MappedDevice.DisconnectText = BundleResourceManager.Translate("UnpairMsg");
                MappedDevice.DeviceService = this;
                // Do nothing it's connected not need to push to the connected profile
                var any = DeviceManager.ConnectedDevices.FirstOrDefault(x => x.Category == DeviceCategory.BGM);
                // Only one BGM entry is kept: if one is already connected, the new mapping is
                // discarded and the existing entry stays.
                if (any == null)
                {
                    DeviceManager.RegisterConnectedDevice(MappedDevice);
                }
            }

            // Returned exactly as the native layer gave it, including null or failure results.
            return pairingResult;
        }

        /// <summary>
        /// The forget-device dialog is awaited first, then come the base disconnect, the
        /// Disconnected UI status and finally removal from passive reading.
        /// </summary>
        public override async Task Disconnect(ThirdPartyDeviceApp deviceApp)
        {
            _thirdPartyDeviceApp = deviceApp;
            // Falls back to the generic title when the app or its name is null.
            var unpairTitle = deviceApp?.Name != null
                ? BundleResourceManager.Translate("BluetoothUnpairTitleFormat", deviceApp.Name)
                : BundleResourceManager.Translate("BluetoothUnpairTitleGeneric");

            var unpairMessages = new List<string>
            {
                BundleResourceManager.Translate("BluetoothUnpairMessage1"),
                BundleResourceManager.Translate("BluetoothUnpairMessage2")
            };

            await BleDialogProvider.ShowForgetDevice(unpairTitle, unpairMessages, false);

            await base.Disconnect(deviceApp);
            // Mark as Disconnect through Business Logic        
            OnStatusUpdateEvent(ThirdPartyDeviceAppStatusUI.Disconnected);
            // UniqueId must be an integer string for Convert.ToInt32. A null id converts to 0, and
            // a non-numeric id throws FormatException after the base disconnect has already run.
            _caldaraNativeService.RemoveFromPassiveReading(Convert.ToInt32(deviceApp.UniqueId));
        }

        /// <summary>
        /// Handler for the native OnReadingsParsed event. Once the BG migration status is Done it
        /// returns at once, storing nothing and showing nothing.
        /// </summary>
        private async Task SaveReadings(List<(BDQuantity reading, DateTimeOffset timeStamp)> readings)
        {
            if (AppPreferencesService.BGMigrationStatus == BGMigrationStatus.Done)
            {
                return;
            }

            // Readings can arrive before Connect has run in this instance, so the user document is
            // loaded here if needed.
            if (_idmUser == null)
            {
                _idmUser = await UserProfileService.GetUserDoc();
            }
            // Becomes false only when the final save throws; a failed device lookup on its own
            // keeps it true.
            bool success = true;

            if (readings != null && readings.Any())
            {
                // Each (reading, timeStamp) pair becomes one BG data model, so two readings give a
                // two-item list.
                var listReadings = new List<ThirdPartyDataModel>();
                foreach (var (reading, timeStamp) in readings)
                {
                    var third = new ThirdPartyDataModel
                    {
                        Reading = reading,
                        TimeStamp = timeStamp,
                        Type = ThirdPartyDataType.BG,
                    };
                    listReadings.Add(third);
                }

                // Without a device app from Connect, one is built from configuration by GetDevice.
                if (_thirdPartyDeviceApp == null)
                {
                    _thirdPartyDeviceApp = GetDevice();
                }
                GlucoseEventDevice glEventDevice = null;
                try
                {
                    // Scans all GlucoseEventDevice documents on a background thread and takes the
                    // first one whose BluetoothAddress or Identifier equals the device UniqueId.
                    glEventDevice = await Task.Run(() =>
                    {
                        var result = Repo.GetAllDocumentsOfType<GlucoseEventDevice>(Int32.MaxValue)?.Where(sd =>
                            sd.BluetoothAddress == _thirdPartyDeviceApp.UniqueId ||
                            sd.Identifier == _thirdPartyDeviceApp.UniqueId)?.FirstOrDefault();
                        return result;
                    });

                    // When no document matches, a glucometer device document is created and saved
                    // so that the readings have a device to reference.
                    if (glEventDevice == null)
                    {
                        glEventDevice = new GlucoseEventDevice(
                            _thirdPartyDeviceApp.UniqueId,
                            _idmUser,
                            GlucoseEventDevice.InitBGMDevice<GlucoseEventDevice>(_idmUser, _thirdPartyDeviceApp.UniqueId),
                            GlucoseEventDevice.SourceType.Glucometer);

                        await Repo.SaveAsync(glEventDevice);
                    }
                }
                catch (Exception ex)
                {
                    // A lookup or creation error is only logged. glEventDevice stays null, or
                    // holds the unsaved new document, and the save below still runs with it.
                    LogError("Error while getting gl event device for Caldara.", ex);
                }
                try
                {
                    // Calls the base-class overload that takes the data type, device app, models
                    // and device document.
                    await SaveReadings(ThirdPartyDataType.BG, _thirdPartyDeviceApp, listReadings, glEventDevice);
                }
                catch (Exception ex)
                {
                    success = false;
                    LogError("Error while saving gl readings from BGM", ex);
                }
            }
            else
            {
                LogInfo("No readings to parse.");
                TrackInsights(ThirdPartyDeviceAppStatusUI.ReadingFailed,
                    new KeyValuePair<string, string>("Failure Reason", "Empty parsed readings"));
            }

            // ReadingSuccess raised here goes only through OnStatusUpdateEvent, not through
            // TrackInsights.
            if (success)
            {
                OnStatusUpdateEvent(ThirdPartyDeviceAppStatusUI.ReadingSuccess);
                BaseBDViewModel.ShowToastOrBasicPopup(AppResources.BluetoothBgReadingsSynchronized);
            }
        }

        /// <summary>
        /// Maps a UI status to an analytics dataset action and sends one event with the device's
        /// name, type, brand and last sync time.
        /// </summary>
        private void TrackInsights(ThirdPartyDeviceAppStatusUI statusUI,
            KeyValuePair<string, string>? extraPropertyData)
        {
            var datasetAction = string.Empty;
            switch (statusUI)
            {
                case ThirdPartyDeviceAppStatusUI.Pairing:
                    datasetAction = Insights.DatasetAction.Pairing_ConnectingToCaldara;
                    break;
                case ThirdPartyDeviceAppStatusUI.PairingFailed:
                    datasetAction = Insights.DatasetAction.Pairing_ConnectingToCaldaraFailed;
                    break;
                case ThirdPartyDeviceAppStatusUI.Reading:
                    datasetAction = Insights.DatasetAction.Pairing_SynchronizationInProgress;
                    break;
                case ThirdPartyDeviceAppStatusUI.ReadingFailed:
                    datasetAction = Insights.DatasetAction.Pairing_SynchronizationFailed;
                    break;

                case ThirdPartyDeviceAppStatusUI.BluetoothOFF:
                    datasetAction = Insights.DatasetAction.Pairing_BluetoothOff;
                    break;
                case ThirdPartyDeviceAppStatusUI.BluetoothON:
                    datasetAction = Insights.DatasetAction.Pairing_BluetoothOn;
                    break;
                case ThirdPartyDeviceAppStatusUI.Found:
                    datasetAction = Insights.DatasetAction.Pairing_SearchingDevice;
                    break;

                case ThirdPartyDeviceAppStatusUI.Connected:
                    datasetAction = Insights.DatasetAction.Pairing_ConnectingToCaldaraSucceeded;
                    break;
                case ThirdPartyDeviceAppStatusUI.Disconnected:
                    datasetAction = BDInsightsConstants.DisconnectedDataSetAction;
                    break;

                case ThirdPartyDeviceAppStatusUI.ReadingSuccess:
                    datasetAction = Insights.DatasetAction.Pairing_SynchronizationSuccessful;
                    break;
            }

            // A status without a case, or a case whose constant is empty, sends no event.
            if (string.IsNullOrEmpty(datasetAction))
            {
                return;
            }

            // These values are null while no device app is set.
            var properties = new Dictionary<string, string>
            {
                { Insights.EventProperties.DeviceName, _thirdPartyDeviceApp?.Name },
                { Insights.EventProperties.DeviceType, _thirdPartyDeviceApp?.Type.ToString() },
                { Insights.EventProperties.DeviceBrand, _thirdPartyDeviceApp?.Brand },
                { Insights.EventProperties.LastSync, _thirdPartyDeviceApp?.LastSyncedOn.ToString() }
            };

            // The extra property is added only when both its key and value are non-blank. Add
            // throws ArgumentException if that key equals one of the four keys above.
            if (extraPropertyData.HasValue)
            {
                if (!string.IsNullOrWhiteSpace(extraPropertyData.Value.Key))
                {
                    if (!string.IsNullOrWhiteSpace(extraPropertyData.Value.Value))
                    {
                        properties.Add(extraPropertyData.Value.Key, extraPropertyData.Value.Value);
                    }
                }
            }
            AnalyticsService.TrackEventInBackground(datasetAction, properties);
        }

        /// <summary>
        /// Builds a BG device from translated resource names. Its UniqueId is the first supported
        /// device id from configuration, or null when that list is missing or empty.
        /// </summary>
        private ThirdPartyDeviceApp GetDevice()
        {
            var device = ThirdPartyDevicesAndAppsFactory.CreateBGDevice(BundleResourceManager.Translate("AccuChekGuideName"), BundleResourceManager.Translate("AccuCheckGuideBrandName"));

            var caldaraOptions = ConfigBuilder.GetAppConfiguration()
                .GetJson<CaldaraOptions>(BDConstants.AppConfigOptionsCaldaraOptionsKey);

            // This reads the config through BDConstants.AppConfigOptionsCaldaraOptionsKey while
            // InitSession uses a literal key; both must name the same entry.
            device.UniqueId = caldaraOptions?.SupportedDeviceIds?.FirstOrDefault();
            return device;
        }

        #region IDeviceService

        /// <summary>
        /// Reading this property always throws NotSupportedException.
        /// </summary>
        public bool IsConfigured => throw new NotSupportedException();

        /// <summary>
        /// No menu actions are offered.
        /// </summary>
        public List<DeviceMenuItem> MenuActions => null;

        /// <summary>
        /// Always reports success without waiting for the UI. The device is sent on the message
        /// queue and the connect modal is opened, both inside one main-thread action.
        /// </summary>
        public Task<DeviceServiceResult> Configure()
        {

            bool success = true;
            var device = GetDevice();
            ThreadService.InvokeOnMainThread(() =>
                        {
                            MessageQueue.Send(device);
                            NavigationService.NavigateToModal<ConnectBGDeviceViewModel>(null);
                        });

            return Task.FromResult(new DeviceServiceResult
            {
                IsSuccess = success,
                NavigateHomeRequested = false
            });
        }

        /// <summary>
        /// Success is true only after the user confirms and the disconnect finishes. Cancel, a
        /// missing device or any exception gives false, and exceptions are logged rather than
        /// thrown.
        /// </summary>
        public async Task<DeviceServiceResult> Remove(string identifier)
        {
            bool success = false;

            try
            {
                // Matches by Identifier with string Equals, which is ordinal and case-sensitive; a
                // device with a null Identifier makes this throw into the catch below.
                var device = DeviceManager.ConnectedDevices.FirstOrDefault(d => d.Identifier.Equals(identifier));
                if (device != null)
                {
                    var title = BundleResourceManager.Translate("AppName");
                    var message = string.Format(BundleResourceManager.Translate("AreYouSureOfDisconnect"), device.Name);
                    var disconnectTitle = BundleResourceManager.Translate("Disconnect");
                    var cancelTitle = BundleResourceManager.Translate("CancelLbl");

                    var alertArgs = new AlertEventArgs
                    {
                        Title = title,
                        Message = message,
                        Buttons = new List<AlertButtonConfig>
                        {
                            new AlertButtonConfig (AlertButtonType.Confirm, disconnectTitle),
                            new AlertButtonConfig (AlertButtonType.Cancel, cancelTitle)
                        }
                    };

                    var alertResult = await NotificationService.AlertAsync(alertArgs);
                    if (alertResult.ButtonType == AlertButtonType.Confirm)
                    {
                        // Disconnect shows its own forget-device dialog after this confirmation.
                        // The entry's service link is then cleared before it is unregistered.
                        await Disconnect(device.FromDeviceModel());
                        device.DeviceService = null;
                        DeviceManager.UnregisterConnectedDevice(device);
                        success = true;
                    }
                }
                else
                {
                    errorHandler.LogWarning(this, "Could not find connected device to remove.");
                }
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Error removing connected device.", ex);
                success = false;
            }

            return new DeviceServiceResult
            {
                IsSuccess = success,
                NavigateHomeRequested = false
            };
        }

        public Task OnAppearing()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// After the first call, repeated calls return at once. The base cleanup runs before the
        /// native handlers are detached.
        /// </summary>
        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            base.Dispose();

            _caldaraNativeService.OnStatusUpdate -= OnStatusUpdateUI;
            _caldaraNativeService.OnReadingsParsed -= SaveReadings;
            IsDisposed = true;
        }

        #endregion IDeviceService
    }
}
