/*
 * Connects Apple HealthKit to the app's device list and keeps a stored HealthPlatformDevice
 * document in step with it. Initialize registers one cached DeviceModel with the device manager,
 * and marks it connected when the stored document says so, first moving any legacy connection
 * status onto that document. When the model is connected, OnAppearing runs SyncNow; the Sync menu
 * action runs SyncNow directly. SyncNow takes the native readings, saves blood glucose and steps
 * through their data services, and sends a LogDataChangedMessage when anything was saved.
 * Configure and Remove change the document's ConnectionStatus and the device manager's connected
 * set together. GetSourceDoc finds or creates that document and links it to the current phone's
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.BLE.Mobile.Integration.Model;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Models;
using static LANBEREX.Docstore.Models.EnvironmentDetails;
using LANBEREX.Docstore.Models.ThirdParties;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.ThirdParties.Common;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit
{
    public class HealthKitService : ServiceBase, IHealthKitService, IDeviceService, IDisposable
    {
        private bool _isInitialized = false;
        private bool _isDisposed = false;
        private DeviceModel _deviceModel = null;

        /// <summary>
        /// Set once when the first sync error alert is shown and never cleared here, not even by
        /// Dispose, so this instance shows that alert at most once.
        /// </summary>
        private bool _hasShownSyncError = false;

        /// <summary>
        /// These properties resolve their service from IoCRegistry on every access rather than
        /// holding a reference.
        /// </summary>
        private IHealthKitNativeService _healthKitNativeService =>
            IoCRegistry.Locate<IHealthKitNativeService>(true);

        private IDeviceManager _deviceManager => IoCRegistry.Locate<IDeviceManager>(true);
        private IPersonalDataService _personalDataService => IoCRegistry.Locate<IPersonalDataService>(true);
        private IStepsDataService _stepsDataService => IoCRegistry.Locate<IStepsDataService>(true);
        private IBGDataService _bGDataService => IoCRegistry.Locate<IBGDataService>(true);

        public HealthKitService()
        {
        }

        /// <summary>
        /// Runs under the service lock. It stops early when health data is unavailable or the
        /// configuration lists no supported data types, and in those cases leaves _isInitialized
        /// false so a later call checks again. Exceptions are logged and the lock is always
        /// released.
        /// </summary>
        public async Task Initialize()
        {
            try
            {
                await Lock();

                if (!_healthKitNativeService.IsHealthDataAvailable()) return;
                if (_isInitialized) return;

                var configContainer = ConfigBuilder.GetAppConfiguration();
                var appleHkConfig = configContainer.GetJson<HealthKitOptions>("appconfiguration-healthkit-options");
                if (appleHkConfig.SupportedDataTypes == null || !appleHkConfig.SupportedDataTypes.Any()) return;

                var model = GetDeviceModel();

                _deviceManager.RegisterModel(model);

                // The model is always registered so its tile can appear, but it is added as a
                // connected device only when the stored document reports Connected.
                if (await IsAlreadyConnected()) _deviceManager.RegisterConnectedDevice(model);

                _isInitialized = true;
                // Clearing _isDisposed here lets a disposed instance be initialized again.
                _isDisposed = false;
            }
            catch (Exception e)
            {
                LogError($"Cannot initialize {nameof(DevicesAndAppsService)}", e);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// The model is built once and cached. Its Identifier is a new Guid, so it stays the same
        /// only for the life of this service instance. DeviceService points back here, which is how
        /// the device manager reaches MenuActions, Configure and Remove.
        /// </summary>
        private DeviceModel GetDeviceModel()
        {
            if (_deviceModel != null) return _deviceModel;

            _deviceModel = new DeviceModel
            {
                Name = AppResources.HealthKitName,
                DeviceTypeName = HealthPlatformDevice.PlatformType.HealthKit.ToString(),
                Identifier = Guid.NewGuid().ToString(),
                Manufacturer = AppResources.HealthKitBrandName,
                RequiresBluetooth = false,
                SupportsMultipleConnections = false,
                CustomIcon = "icon_hk.svg"
            };
            _deviceModel.DisconnectText = AppResources.Disconnect;
            _deviceModel.ActionDisplayName = AppResources.ConnectDeviceCategory;
            _deviceModel.DeviceService = this;

            return _deviceModel;
        }

        /// <summary>
        /// Looks up the source document synchronously. A null document, including the null that
        /// GetSourceDoc returns after an error, reads as not configured.
        /// </summary>
        public bool IsConfigured
        {
            get
            {
                var document = GetSourceDoc().WaitSynchronouslyForResult();
                if (document == null) return false;

                return document.ConnectionStatus == HealthPlatformDevice.ConnectionStatusType.Connected;
            }
        }

        /// <summary>
        /// Builds a new list on each access, holding one Sync item that calls OnSyncMenuAction.
        /// </summary>
        public List<DeviceMenuItem> MenuActions => new()
        {
            new DeviceMenuItem {Title = BundleResourceManager.Translate("Sync"), Action = OnSyncMenuAction}
        };

        public async Task OnAppearing()
        {
            await Lock();

            try
            {
                // Starts as a success with no message, so a model that is not connected skips the
                // sync and shows no alert.
                var serviceResult = new DeviceServiceResult
                    { IsSuccess = true, DisconnectRequested = false, MessageToDisplay = null, NavigateHomeRequested = false };

                // Apple HealthKit does a redundant authorization prompt, if we call Sync when we see our Tile.
                // instead, we will only sync if we already successfully connected
                var healthKitModel = GetDeviceModel();
                if (_deviceManager.IsConnected(healthKitModel))
                    serviceResult = await SyncNow();

                // Alerts only on a failed sync that carries a message. A failure caused by the
                // feature being disabled has no message, so it stays silent.
                if (serviceResult.IsSuccess == false && serviceResult.MessageToDisplay != null && _hasShownSyncError == false)
                {
                    _hasShownSyncError = true;
                    var threadService = IoCRegistry.Locate<IThreadService>(true);
                    var notificationService = IoCRegistry.Locate<INotificationService>(true);

                    var args = new AlertEventArgs()
                    {
                        AlertType = AlertEventType.Other,
                        Title = AppResources.HealthkitSyncErrorTitle,
                        Message = serviceResult.MessageToDisplay,
                        Buttons = new List<AlertButtonConfig>(){ new AlertButtonConfig(AlertButtonType.Default, AppResources.Ok)}
                    };

                    // The alert is shown through the main thread because this method may resume on
                    // a background thread after the awaits.
                    threadService.InvokeOnMainThread(() => notificationService.Alert(args));
                }
            }
            catch (Exception ex)
            {
                LogError("Error Healthkit OnAppearing", ex);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// If the Apple HealthKit feature is off, returns a failure with no message and touches no
        /// data. Otherwise the native results are saved per data type, and the flags and message
        /// are built only from the types whose save reported an update.
        /// </summary>
        private async Task<DeviceServiceResult> SyncNow()
        {
            if (!FeatureEnabledService.IsAppleHealthKitEnabled())
                return await Task.FromResult(new DeviceServiceResult{IsSuccess = false});

            var nativeSyncResult = await _healthKitNativeService.Sync();

            var isDataUpdated = false;

            var device = await GetSourceDoc();
            var msg = new LogDataChangedMessage();
            msg.ActionType = ActionType.ADD;

            // Only BG and Steps keys are handled, and other data types are ignored. For example,
            // three BG readings that save with an update add BLOOD_GLUCOSE once plus three
            // timestamps, while steps that save with no update add nothing.
            if (nativeSyncResult.Data is {Count: > 0})
            {
                foreach (var kvp in nativeSyncResult.Data)
                {
                    switch (kvp.Key)
                    {
                        case HealthPlatformDataType.BG:
                            var isBloodGlucoseUpdated = await _bGDataService.SaveThirdPartyReadings(kvp.Value, device);
                            if (isBloodGlucoseUpdated)
                            {
                                if (!msg.DataTypes.Contains(LogDataType.BLOOD_GLUCOSE))
                                    msg.DataTypes.Add(LogDataType.BLOOD_GLUCOSE);

                                foreach (var bgData in kvp.Value)
                                {
                                    msg.Timestamps.Add(bgData.TimeStamp);
                                }
                            }
                            isDataUpdated |= isBloodGlucoseUpdated;
                            break;

                        case HealthPlatformDataType.Steps:
                            var isStepsUpdated = await _stepsDataService.SaveThirdPartyReadings(kvp.Value, device);
                            if (isStepsUpdated)
                            {
                                if (!msg.DataTypes.Contains(LogDataType.STEPS))
                                    msg.DataTypes.Add(LogDataType.STEPS);
                                foreach (var stepsData in kvp.Value)
                                {
                                    msg.Timestamps.Add(stepsData.TimeStamp);
                                }
                            }
                            isDataUpdated |= isStepsUpdated;
                            break;
                    }
                }
            }


            // The message is broadcast only when at least one save reported new data.
            if (isDataUpdated)
                IoCRegistry.Locate<IMessageQueue>(true).Send(msg);

            // A native error still returns a failure, even when readings were saved and broadcast
            // above, and it carries the native display message.
            if (nativeSyncResult.IsError)
            {
                return new DeviceServiceResult
                {
                    NavigateHomeRequested = false,
                    DisconnectRequested = false,
                    IsSuccess = false,
                    MessageToDisplay = nativeSyncResult.DisplayMessage
                };
            }

            string msgToDisplay = nativeSyncResult.DisplayMessage;
            // When the native side gives no message and nothing was updated, the caller receives
            // the empty-sync text while the result still counts as a success.
            if (msgToDisplay == null && isDataUpdated == false)
                msgToDisplay = AppResources.HealthkitEmptySync;

            return new DeviceServiceResult
            {
                NavigateHomeRequested = false,
                DisconnectRequested = false,
                IsSuccess = true,
                MessageToDisplay = msgToDisplay
            };
        }

        /// <summary>
        /// A missing argument or source returns a failure with no message and skips the sync.
        /// Otherwise it records a manual-sync analytics event with the source name and returns the
        /// SyncNow task as is.
        /// </summary>
        private Task<DeviceServiceResult> OnSyncMenuAction(DeviceMenuItemActionParams arg)
        {
            var source = arg?.Source;

            if (source == null)
                return Task.FromResult(new DeviceServiceResult
                {
                    IsSuccess = false, NavigateHomeRequested = false, MessageToDisplay = null
                });

            Dictionary<string, string> properties = new ()
            {
                { "Device Name", source.Name }
            };

            AnalyticsService.TrackEventInBackground("Integration - Manual Sync", properties);

            return SyncNow();
        }

        /// <summary>
        /// Runs under the service lock. It counts as a success only when ConnectNow reports
        /// Connected, and any exception is logged and turns into a failure. The returned message
        /// comes from ConnectNow when one was produced.
        /// </summary>
        public async Task<DeviceServiceResult> Configure()
        {
            var success = false;
            HealthPlatformMessage hkMessage = null;

            try
            {
                await Lock();

                var deviceDoc = await GetSourceDoc();
                hkMessage = await ConnectNow(deviceDoc);

                success = hkMessage?.MessageType == HealthPlatformMessageType.Connected;
            }
            catch (Exception e)
            {
                LogError("Error while configuring HealthKit V2", e);
            }
            finally
            {
                ReleaseLock();
            }

            return new DeviceServiceResult
            {
                IsSuccess = success, NavigateHomeRequested = false, MessageToDisplay = hkMessage?.Message
            };
        }


        /// <summary>
        /// The result starts as SyncFailure with no message. It changes to Connected only when the
        /// document was not already Connected and the device manager did not yet hold the model. A
        /// document that already reads Connected therefore makes Configure report failure.
        /// </summary>
        private async Task<HealthPlatformMessage> ConnectNow(HealthPlatformDevice deviceDoc)
        {
            HealthPlatformMessage hkMessage = new HealthPlatformMessage
                {MessageType = HealthPlatformMessageType.SyncFailure};

            // Authorization is validated before the document is changed.
            await _healthKitNativeService.ValidateAuthorization();

            if (deviceDoc.ConnectionStatus != HealthPlatformDevice.ConnectionStatusType.Connected)
            {
                deviceDoc.ConnectionStatus = HealthPlatformDevice.ConnectionStatusType.Connected;
                deviceDoc.ConnectionUpdatedOn = TimeProvider.CurrentDateTime;

                try
                {
                    // On a save conflict, the local Connected state is forced through
                    // ResolveSaveConflict.
                    await Repo.SaveAsync(deviceDoc);
                }
                catch (DocstoreConflictException<HealthPlatformDevice> ce)
                {
                    LogError("Forcing resolve conflict inConnectNow", ce);
                    Repo.ResolveSaveConflict(deviceDoc, true);
                }

                var deviceModel = GetDeviceModel();
                if (!_deviceManager.IsConnected(deviceModel))
                {
                    _deviceManager.RegisterConnectedDevice(deviceModel);
                    hkMessage.MessageType = HealthPlatformMessageType.Connected;
                    hkMessage.Message = AppResources.HealthKitConnectionAndPermissionFromApp;

                    Dictionary<string, string> properties = new()
                    {
                        { "Device Name", deviceModel.Name }
                    };
                    AnalyticsService.TrackEventInBackground("Apple Health - Connected in ThirdParty Apps", properties);
                }
            }
            return hkMessage;
        }
        /// <summary>
        /// Finds the phone document for this device and the HealthKit document, which is matched by
        /// the HealthKit name and brand resources. It creates the HealthKit document if it is
        /// missing, or adds the phone's id to it. Any exception outside the inner conflict handler
        /// is logged and returns null.
        /// </summary>
        private async Task<HealthPlatformDevice> GetSourceDoc()
        {
            HealthPlatformDevice hkDevice = null;
            try
            {
                var uniqueIdentifier = AppResources.HealthKitName;
                var manufactuer = AppResources.HealthKitBrandName;
                var sourcePhone = await Task.Run(() =>
                {
                    var phoneDeviceId = SystemInfoService.GetDeviceId();
                    // Phone documents are kept when Platform is unset or not Android, and when
                    // Identifier is unset or matches this phone's device id. The newest by
                    // ModifiedOn comes first, so FirstOrDefault picks the most recently modified
                    // match.
                    var phones = Repo.GetAllDocumentsOfType<PhoneDevice>()?.Where(pd => (!pd.Platform.HasValue || pd.Platform != EnvironmentPlatform.Android) && (pd.Identifier == null || pd.Identifier == phoneDeviceId))?
                        .OrderByDescending(pd => pd.ModifiedOn)?.ToList();

                    // Only one candidate is dropped, and only when more than one exists, so a
                    // single match is kept whatever its Id. For example, with matches ordered as A
                    // (whose Id contains the HealthKit name) and then B, A is removed and B is
                    // returned.
                    if (phones != null && phones.Count > 1)
                    {
                        // To handle the platform changed case
                        var changePlatformDevice = phones.FirstOrDefault(pd => pd.Id.Contains(uniqueIdentifier));
                        if (changePlatformDevice != null)
                            phones.Remove(changePlatformDevice);
                    }

                    return phones?.FirstOrDefault();
                });

                hkDevice = await Task.Run(() =>
                {
                    // Takes the first document whose Identifier and Manufacturer equal the
                    // HealthKit name and brand resources.
                    var devices = Repo.GetAllDocumentsOfType<HealthPlatformDevice>()?.Where(sd =>
                        sd.Identifier == uniqueIdentifier && sd.Manufacturer == manufactuer);
                    return devices?.FirstOrDefault();
                });


                try
                {
                    // A missing document is created only when a user document exists. When no
                    // phone was found, sourcePhone?.Id is null and that null goes into the phone
                    // id list.
                    if (hkDevice == null)
                    {
                        var userDoc = UserProfileService.GetUserDocUnsafe();
                        if (userDoc != null)
                        {
                            hkDevice = new HealthPlatformDevice(userDoc,
                                uniqueIdentifier, null, manufactuer, new List<string>() { sourcePhone?.Id });
                            await Repo.SaveAsync(hkDevice);
                        }
                        else
                        {
                            LogError("HealthPlatformDevice Doc is null");
                        }
                    }
                    else
                    {
                        // The document is saved only when the phone id is not already linked, so
                        // repeated lookups from the same phone do not write again.
                        if (hkDevice.PhoneDeviceDocIds == null || !hkDevice.PhoneDeviceDocIds.Contains(sourcePhone?.Id))
                        {
                            hkDevice.AddPhoneDeviceDocId(sourcePhone?.Id);
                            await Repo.SaveAsync(hkDevice);
                        }
                    }
                }
                catch (DocstoreConflictException<HealthPlatformDevice> ce)
                {
                    // On conflict, it reloads the stored copy, adds the phone id to that copy and
                    // forces it through. The hkDevice returned is still the local instance.
                    LogError("Resolving conflict error in SoftwareEventDevice", ce);
                    //Resolve conflicts
                    if (hkDevice != null)
                    {
                        var latestDoc = Repo.Get<HealthPlatformDevice>(hkDevice.Id);
                        latestDoc.AddPhoneDeviceDocId(sourcePhone?.Id);
                        Repo.ResolveSaveConflict(latestDoc, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("Error Getting HealthPlatformDevice", ex);
                return null;
            }

            return hkDevice;
        }

        /// <summary>
        /// Runs under the service lock. A connected device with a matching identifier is
        /// unregistered first, then the document is marked Disconnected and saved, with conflicts
        /// forced through. When no device matches, only a warning is logged, and the result is
        /// still a success with an empty message. Only an exception produces a failure.
        /// </summary>
        public async Task<DeviceServiceResult> Remove(string identifier)
        {
            var success = true;
            var message = string.Empty;
            try
            {
                await Lock();

                var connectedDevice = _deviceManager.ConnectedDevices.FirstOrDefault(d => d.Identifier.Equals(identifier));
                if (connectedDevice != null)
                {
                    _deviceManager.UnregisterConnectedDevice(connectedDevice);

                    var deviceDoc = await GetSourceDoc();
                    deviceDoc.ConnectionStatus = HealthPlatformDevice.ConnectionStatusType.Disconnected;
                    deviceDoc.ConnectionUpdatedOn = TimeProvider.CurrentDateTime;

                    try
                    {
                        await Repo.SaveAsync(deviceDoc);
                    }
                    catch (DocstoreConflictException<HealthPlatformDevice> ce)
                    {
                        LogError("Forcing resolve conflict inRemove", ce);
                        Repo.ResolveSaveConflict(deviceDoc, true);
                    }

                    AnalyticsService.TrackEventInBackground("Apple Health - Connection Removed from ThirdParty Apps");
                    message = AppResources.WeArePartiallyDisconnectedFromHealthKit;
                }
                else
                {
                    LogWarning("Could not find connected device to remove.");
                }
            }
            catch (Exception ex)
            {
                LogError("Error removing connected device.", ex);
                success = false;
            }
            finally
            {
                ReleaseLock();
            }

            return new DeviceServiceResult
            {
                IsSuccess = success, NavigateHomeRequested = false, MessageToDisplay = message
            };
        }

        /// <summary>
        /// Migrates the connection status once. This happens only when the document's
        /// ConnectionStatus is null: the status comes from the legacy ThirdPartyDeviceAppSet entry
        /// for a HealthKit glucose meter, and the document is saved with Platform set to HealthKit.
        /// Only a Connected status returns true, and any exception returns false.
        /// </summary>
        private async Task<bool> IsAlreadyConnected()
        {
            try
            {
                var document = await GetSourceDoc();
                if (document != null && document.ConnectionStatus == null)
                {
                    var foundStatusInLegacy = false;

                    var userDoc = await UserProfileService.GetUserDoc();
                    var status = await Repo.GetAsync<ThirdPartyDeviceAppSet>(ThirdPartyDeviceAppSet.CreateId(userDoc?.Id));
                    if (status != null && status.DevicesAndApps is {Count: > 0})
                    {
                        var hk = status.DevicesAndApps.FirstOrDefault(x => x.Type == ThirdPartyDeviceAppType.GlucoseMeter && x.DetailedType == ThirdPartySupportedDevicesApps.HealthKit);
                        if (hk != null)
                        {
                            // Legacy statuses other than the three mapped here leave
                            // ConnectionStatus null, but they still count as found, so the Syncing
                            // default below is not applied.
                            switch (hk.Status)
                            {
                                case ThirdPartyDeviceAppStatus.Connected:
                                    document.ConnectionStatus = HealthPlatformDevice.ConnectionStatusType.Connected;
                                    break;
                                case ThirdPartyDeviceAppStatus.Synchronizing:
                                    document.ConnectionStatus = HealthPlatformDevice.ConnectionStatusType.Syncing;
                                    break;
                                case ThirdPartyDeviceAppStatus.NotConnected:
                                    document.ConnectionStatus = HealthPlatformDevice.ConnectionStatusType.Disconnected;
                                    break;
                            }

                            foundStatusInLegacy = true;
                        }
                    }

                    // With no legacy entry, the status defaults to Syncing. For example, a legacy
                    // Synchronizing entry also becomes Syncing, so in both cases
                    // IsAlreadyConnected returns false and Initialize does not register the model
                    // as connected.
                    if (!foundStatusInLegacy)
                        document.ConnectionStatus = HealthPlatformDevice.ConnectionStatusType.Syncing;

                    document.Platform = HealthPlatformDevice.PlatformType.HealthKit;
                    
                    document.ConnectionUpdatedOn = TimeProvider.CurrentDateTime;
                    await Repo.SaveAsync(document);
                }

                return document.ConnectionStatus == HealthPlatformDevice.ConnectionStatusType.Connected;
            }
            catch (Exception ex)
            {
                LogError("Error checking connection status.", ex);
                return false;
            }
        }

        /// <summary>
        /// Only resets the flags, so that a later Initialize call runs its setup again. Device
        /// manager registrations are left in place.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;

            _isInitialized = false;
            _isDisposed = true;
        }

        /// <summary>
        /// Always throws. Connecting goes through Configure.
        /// </summary>
        public Task<HealthPlatformMessage> Connect()
        {
            throw new NotImplementedException("This method is deprecated.  Connecting Healthkit is done in the D&A screen.");
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can only be reached through
        /// IHealthKitService, and it always throws. Syncing goes through OnAppearing and the Sync
        /// menu action.
        /// </summary>
        Task<HealthPlatformMessage> IHealthKitService.Sync()
        {
            throw new NotImplementedException("This method is deprecated.  Healthkit Sync is done automatically in OnAppearing.");
        }
    }
}
