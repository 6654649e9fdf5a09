/*
 * Coordinates the app lifecycle: OnAppInit, OnAppStart, OnAppResume and OnAppSleep each run under
 * the inherited Lock/ReleaseLock pair, so two lifecycle steps never overlap, and each step records
 * its outcome through SetState, which raises StateChanged. The heavy work of logging the user in,
 * syncing, recording stats and starting the reminder, device and analytics services goes through
 * InitUserDataStorage. That method is gated by the static _hasInitializedDataStorage flag, which
 * OnAppSleep and ResetSession clear so that the next start or resume initializes again. Services
 * are located through IoCRegistry, mostly through properties that look them up on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Common.Mobile.Core.Services.Reporting;
using LANBEREX.Common.Mobile.Core.Utilities;
using LANBEREX.Docstore.Serialization;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Auth;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.Docstore.Mobile;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Ioc;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Managers.Reminders;

namespace LANBEREX.IDM.Mobile
{
    /// <summary>
    /// Carries the new state to StateChanged subscribers. SetState creates one only when the state
    /// actually changes.
    /// </summary>
    public class AppStateEventArgs : EventArgs
    {
        public AppStateManagerState State { get; set; }
    }

    public class AppStateManager : ServiceBase, IAppStateManager
    {
        /// <summary>
        /// Static, so it is shared by every instance. It stays at MinValue until an instance is
        /// constructed, and OnAppResume moves it forward on each resume.
        /// </summary>
        public static DateTimeOffset WakeUpDateTimeOffset = DateTimeOffset.MinValue;

        /// <summary>
        /// Set by StopAnalytics on each sleep and passed to UpdateUserStatEvents by
        /// RecordAppStartStats. It is null until the first sleep in the current process.
        /// </summary>
        private static DateTimeOffset? lastSleepTimestamp;

        /// <summary>
        /// Holds the enum's default value until SetState first runs. OnAppResume and StopSync
        /// branch on it, and the analytics session calls use it as a label.
        /// </summary>
        private AppStateManagerState _state;

        [PreferredConstructor]
        public AppStateManager()
        {
            WakeUpDateTimeOffset = DateTimeOffset.Now;
        }

        /// <summary>
        /// raygun Service
        /// </summary>
        /// <value>The Raygun Service.</value>
        private static IRaygunService RaygunService => IoCRegistry.Locate<IRaygunService>(throwOnError: true);

        /// <summary>
        /// auth Service
        /// </summary>
        /// <value>The auth Service.</value>
        private static IAuthService AuthService => IoCRegistry.Locate<IAuthService>(throwOnError: true);

        /// <summary>
        /// docstore Manager
        /// </summary>
        private static IDocstoreManager DocstoreManager => IoCRegistry.Locate<IDocstoreManager>(throwOnError: true);

        /// <summary>
        /// repository Service
        /// </summary>
        private static IRepositoryService RepositoryService => IoCRegistry.Locate<IRepositoryService>(throwOnError: true);

        /// <summary>
        /// Set to true in InitDataSyncServicesAsync once the HealthKit and BGM initializations are
        /// queued, so later runs skip them. Nothing in this class sets it back to false.
        /// </summary>
        public bool AreDeviceAndAppServicesInitialized { get; set; }

        /// <summary>
        /// These onboarding flags are only stored here. Nothing in this class reads them.
        /// </summary>
        public bool IsNutritionOnBoardingDisplayed { get; set; }

        public bool IsVisionOnBoardingDisplayed { get; set; }

        public bool IsHealthMeasurementOnBoardingDisplayed { get; set; }

        public bool IsHeartHealthOnBoardingDisplayed { get; set; }

        /// <summary>
        /// Does all of the essential Initialization for the app
        /// except AppCenter, and database.
        /// This app is started in any state
        /// right after it is loaded to the memory.
        /// It is called by Xamarin.Forms
        /// from App.xaml.cs
        /// </summary>
        public async Task OnAppInit()
        {
            // The lock is taken before any work and released in the finally block, so an exception
            // still frees it for the next lifecycle call. Every lifecycle method follows this
            // pattern.
            await Lock();

            try
            {
                // The LdOutage value is fetched only when there is neither an initialized client
                // nor a cached variation to fall back on.
                if (!ConfigBuilder.LdOutageStatus.IsLdClientInitialized && !ConfigBuilder.LdOutageStatus.IsLdHasCachedVariation)
                {
                    await ConfigBuilder.SetLdOutageValueAsync();
                }

                // The result is only logged. The state becomes Initialized even when local storage
                // reports it is not ready.
                var isStorageReady = await AuthService.InitLocalStorage();
                Logging.Info($"InitLocalStorage returned {isStorageReady}.");

                SetState(AppStateManagerState.Initialized);
            }
            catch (Exception ex)
            {
                // Error is published to subscribers before the exception propagates, and the
                // finally block still releases the lock.
                SetState(AppStateManagerState.Error);
                throw ex;
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Does all of the remaining initialization for the app started from scratch.
        /// This app is started from scratch for the first time after warm reboot, or
        /// After being destroyed by the OS because the memory was needed for other apps.
        /// It is called by the Xamarin.Forms from the App.xaml.cs
        /// after calling OnAppInit().
        /// </summary>
        public async Task OnAppStart()
        {
            await Lock();

            try
            {
                // The repository gets the configured country before analytics or storage work
                // begins.
                RepositoryService.SelectedCountry = ConfigBuilder.SelectedCountry;

                StartAnalytics();

                // Sets the static serializer flag before any local storage is opened below.
                CheckFhirR4MigratinStatus();

                // Facebook and AppsFlyer event activation here is limited to users that IsUS
                // accepts.
                if (IsUS())
                {
                    InitFacebookEvents();
                    InitAppsFlyerEvents();
                }

                var isStorageReady = await AuthService.InitLocalStorage();
                if (isStorageReady)
                {
                    if (ConnectivityService != null)
                    {
                        // Removing the handler before adding it keeps exactly one subscription,
                        // however many times this runs. InitLoggedUser uses the same pattern.
                        ConnectivityService.ConnectivityChanged -= this.HandleConnectivityChange;
                        ConnectivityService.ConnectivityChanged += this.HandleConnectivityChange;
                    }

                    // Initialization is attempted if an initial sync ever completed, or else if
                    // the sync gateway token has expired. For example, a fresh install with no
                    // completed sync and a valid token skips InitUserDataStorage here.
                    bool isInitExpected = await AuthService.HasCompletedInitialSyncOnce();
                    if (!isInitExpected)
                        isInitExpected = await AuthService.IsSyncGatewayTokenExpired();

                    // Call InitUserDataStorage if it never had succeeded, or authorization failed previously.
                    if (isInitExpected)
                        await InitUserDataStorage(showSlowConnectionDialog: false);
                };

                // Started is set even when local storage was not ready and no data initialization
                // happened.
                SetState(AppStateManagerState.Started);
            }
            catch (Exception ex)
            {
                // Unlike OnAppInit, a failure here leaves the state unchanged before it
                // propagates.
                throw ex;
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Does all of the remaining initialization for the app resumed from paused state.
        /// </summary>
        public async Task OnAppResume()
        {
            await Lock();

            try
            {
                // We make sure that we are updating the wakeup time so that deeplink
                // is only considered after this point.
                WakeUpDateTimeOffset = DateTimeOffset.Now;

                StartAnalytics();

                CheckFhirR4MigratinStatus();

                var completedInitialization = false;

                // OnAppSleep clears the flag, so after a normal sleep this is true and local
                // storage is initialized again. If data storage is still marked initialized, both
                // checks below are skipped and control falls into the token-expiry branch.
                var isStorageReady = !_hasInitializedDataStorage;
                if (isStorageReady)
                {
                    // In fact this is needed app was woken up from login on trial.
                    isStorageReady = await AuthService.InitLocalStorage();
                }

                var isInitExpected = isStorageReady;
                // Only users who completed an initial sync at least once get the full
                // InitUserDataStorage run.
                if (isInitExpected)
                    isInitExpected = await AuthService.HasCompletedInitialSyncOnce();

                // Call InitUserDataStorage if it never had succeeded before.
                if (isInitExpected)
                    isInitExpected = await InitUserDataStorage(false);

                // The flag stays false when the previous state was Paused, which is the usual
                // resume after OnAppSleep. In that case the stats recording below also runs, after
                // InitUserDataStorage has already recorded them once.
                if (isInitExpected)
                {
                    if (_state != AppStateManagerState.Paused)
                        completedInitialization = true;
                }
                else
                {
                    // This fallback re-initializes only when the sync token has expired and a user
                    // document exists.
                    isInitExpected = await AuthService.IsSyncGatewayTokenExpired();

                    if (isInitExpected)
                        isInitExpected = await UserProfileService?.GetUserDoc() != null;

                    // Call InitUserDataStorage if it never had succeeded, or authorization failed previously.
                    if (isInitExpected)
                    {
                        // The docstore manager is told about the expired token before data storage
                        // is initialized again.
                        DocstoreManager.OnSyncTokenExpired();
                        await InitUserDataStorage(false);
                    }
                }

                if (!completedInitialization)
                {
                    // There are cases when DB is not initialized through InitUserDataStorage,
                    // so we want to record stats records that can be recorded without db.
                    // It is practically impossible to execute stat event conditions intermittently,
                    // but it is executed as a whole against db which could be inconsistent.
                    // We need to make sure that stat is recorded on app being opened.
                    await this.RecordAppStartStats();
                }

                // Culture and date formats are re-read on every resume, before the state changes.
                ResetCultureInfo();

                // Two notifications always fire here because Resumed differs from Started:
                // subscribers see Resumed first, then Started.
                SetState(AppStateManagerState.Resumed);
                SetState(AppStateManagerState.Started);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// ILocalize is optional (throwOnError false), so its date-format update is skipped if it
        /// is not registered. The bundle resource reset always runs.
        /// </summary>
        private void ResetCultureInfo()
        {
            var localize = IoCRegistry.Locate<ILocalize>(throwOnError: false);

            if (localize != null)
            {
                localize.UpdateCurrentCultureDateTimeFormat();
            }

            BundleResourceManager.ResetCultureInfo();
        }

        /// <summary>
        /// Does the tasks that are necessary when the app is paused/sleeping
        /// or killed by the OS for releasing the memory resource.
        /// It is called by the Xamarin.Forms from the App.xaml.cs.
        /// </summary>
        public async Task OnAppSleep()
        {
            await Lock();

            try
            {
                // Have the handler (Xamarin.Forms page or VM) for the case when the data collection is running
                // to react appropriately when the app goes to sleep.
                var uiState = new UIStateMessage { AppWillSleep = true };
                // The message goes out before analytics stop and before the state changes, so its
                // handlers run while the state is not yet Paused.
                IoCRegistry.Locate<IMessageQueue>(throwOnError: true)?.Send(uiState);

                //Stop analytics
                StopAnalytics();

                // Clearing the flag makes the next resume or start run InitUserDataStorage in full
                // again.
                _hasInitializedDataStorage = false;
                SetState(AppStateManagerState.Paused);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ReleaseLock();
            }
        }

        private async Task StopSync()
        {
            try
            {
                // Wait 2 sec to make sure that UI threads are completed executing unnecessary animation.
                await Task.Delay(2000);
            }
            catch (Exception)
            {
            }

            await Lock();

            try
            {
                // Check if sleep was completed already, and UI is awake by now.
                if (_state == AppStateManagerState.Paused)
                    // Stop sync and release memory.
                    DocstoreManager.StopSync(pauseDocChangeListeners: false);
            }
            finally
            {
                ReleaseLock();
            }
        }

        private void CheckFhirR4MigratinStatus()
        {
            // The flag is true whenever the stored preference says the FHIR R4 migration has not
            // completed.
            CouchbaseSerializer.IsFhirR4UpgradeRequired = !IoCRegistry
                .Locate<IAppPreferencesService>(true)
                .IsFhirR4MigrationComplete();
        }

        /// <summary>
        /// A configured country takes precedence over the OS country. The value is trimmed and
        /// compared without regard to case, so " us " matches.
        /// </summary>
        public bool IsUS()
        {
            try
            {
                var configBuilder = IoCRegistry.Locate<IConfigBuilder>(true);
                // If both sources give null, the comparison below is against null and returns
                // false.
                var selectedCountry = configBuilder.SelectedCountry ?? Localize?.GetOsCountry();
                return string.Equals(selectedCountry?.Trim(), "US", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                // Any lookup failure is logged and treated as non-US rather than thrown.
                Logging.Error($"error while getting US", ex);
            }

            return false;
        }

        /// <summary>
        /// Activation failures are logged and swallowed, so the calling lifecycle step continues.
        /// </summary>
        private void InitFacebookEvents()
        {
            try
            {
                var facebookService = IoCRegistry.Locate<IFacebookService>(true);
                facebookService.ActivateAppEvents();
            }
            catch (Exception ex)
            {
                Logging.Error($"error while activating facebook app events", ex);
            }
        }

        /// <summary>
        /// Like the Facebook activation, failures are logged and not rethrown.
        /// </summary>
        private void InitAppsFlyerEvents()
        {
            try
            {
                var appsFlyerService = IoCRegistry.Locate<IAppsFlyerService>(true);
                appsFlyerService.ActivateAppEvents();
            }
            catch (Exception ex)
            {
                Logging.Error($"error while activating facebook app events", ex);
            }
        }

        /// <summary>
        /// Resets the session.
        /// While logging out.
        /// </summary>
        public void ResetSession()
        {
            // Clearing the flag first makes the next InitUserDataStorage run the whole sequence.
            // The specific analytics, docstore and repository instances are unregistered before
            // the view models and the remaining service instances are removed.
            _hasInitializedDataStorage = false;

            // Stop old analytics service & dispose
            IoCRegistry.UnregisterInstance<IAnalyticsService>(AnalyticsService);

            // Stop old DocstoreManager & dispose
            IoCRegistry.UnregisterInstance<IDocstoreManager>(DocstoreManager);

            // Stop old Repo & dispose
            IoCRegistry.UnregisterInstance<IRepositoryService>(Repo);

            // Clean up all the viewmodels that were created so far
            IoCRegistry.DestroyViewModels();

            // Clean up all services that were instantiated.
            IoCRegistry.UnregisterServiceInstances();
        }

        private event EventHandler<AppStateEventArgs> _stateChanged;
        public event EventHandler<AppStateEventArgs> StateChanged
        {
            add
            {
                // A delegate already in the invocation list is not added again. For example,
                // adding handler h twice and removing it once leaves no subscription.
                if (_stateChanged == null || !_stateChanged.GetInvocationList().Contains(value))
                {
                    _stateChanged += value;
                }
            }
            remove
            {
                _stateChanged -= value;
            }
        }

        private void SetState(AppStateManagerState state)
        {
            // An event fires only on an actual change. For example, going from Paused to Paused
            // raises nothing.
            bool notify = _state != state;
            _state = state;

            if (notify)
                _stateChanged?.Invoke(this, new AppStateEventArgs() { State = state });
        }

        public AppStateManagerState GetState()
        {
            return _state;
        }

        /// <summary>
        /// Static, so the flag is shared across instances. It is set only at the end of a fully
        /// successful InitUserDataStorage run and cleared by OnAppSleep and ResetSession.
        /// </summary>
        static private bool _hasInitializedDataStorage = false;

        public async Task<bool> InitUserDataStorage(bool showSlowConnectionDialog)
        {
            Logging.Info($"Start InitUserDataStorage");

            var isAllSet = false;
            try
            {
                // Once storage is initialized, later calls return true at once without syncing.
                if (_hasInitializedDataStorage)
                {
                    return true;
                }

                // Without the dialog there is exactly one attempt. With it, ShowLoginError's
                // result decides whether to loop again, and a missing AuthService counts as no
                // retry.
                bool retry = true;
                while (retry)
                {
                    retry = false;
                    StartSyncResult resultSync = await InitLoggedUser(false);
                    if (!resultSync.IsSuccess)
                    {
                        if (showSlowConnectionDialog)
                        {
                            retry = await (AuthService?.ShowLoginError(resultSync) ?? Task.FromResult(false));
                        }
                    }
                    else
                    {
                        // Stats are recorded only after a successful sync start, before the event
                        // activations and the other services.
                        await this.RecordAppStartStats();

                        this.InitFacebookEvents();
                        this.InitAppsFlyerEvents();

                        // Duration is measured only when both timestamps exist. For example, a
                        // start at 10:00:00 and an end at 10:00:03 give 3 seconds, which is over 1
                        // second and is tracked, while exactly 1 second is not.
                        var syncSpeed = TimeSpan.Zero;
                        if (DocstoreManager.SlimSyncStart != null && DocstoreManager.SlimSyncEnd != null)
                        {
                            syncSpeed = (TimeSpan)(DocstoreManager.SlimSyncEnd - DocstoreManager.SlimSyncStart);
                        }

                        if (syncSpeed > TimeSpan.FromSeconds(1))
                        {
                            Dictionary<string, string> timeData = new Dictionary<string, string>
                            {
                                { "startTime", $"{DocstoreManager.SlimSyncStart?.ToString("yyyy-MM-dd HH:mm:ss") ?? "null"}" },
                                { "endTime", $"{DocstoreManager.SlimSyncEnd?.ToString("yyyy-MM-dd HH:mm:ss") ?? "null"}" }
                            };

                            AnalyticsService.TrackEventInBackground("SlimSyncCompleted", timeData);
                        }

                        // These steps run one after another. A throw in any of them skips the
                        // rest, including setting the flag.
                        await UserProfileService.UpdateEnvironmentData();
                        await InitDataSyncServicesAsync();
                        await AppPreferencesService.Init();

                        this.CleanUpTransientRecords();

                        Repo.PurgeReferenceDoc();

                        retry = false;
                        isAllSet = true;

                        // Set last, so a partial run leaves storage marked uninitialized and the
                        // next call starts over.
                        _hasInitializedDataStorage = true;
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so callers see only a false result.
                this.LogError("Error in InitUserDataStorage", ex);
            }
            finally
            {
                Logging.Info($"End InitUserDataStorage");
            }

            return isAllSet;
        }

        private async Task InitDataSyncServicesAsync()
        {
            try
            {
                // The reminders manager is resolved as a new instance each time. Its two reminder
                // checks run alongside the device services.
                var remindersManager = IoCRegistry.Locate<IRemindersManager>(throwOnError: true, resolveNewInstance: true);
                var userDoc = UserProfileService.GetUserDocUnsafe();

                var otherServicesInitTaskList = new List<Task>()
                {
                    remindersManager.CheckForRemindersOnLogin(),
                    remindersManager.CheckReminderForProgram()
                };

                // HealthKit and BGM initialization are queued only when a user document exists,
                // and only once while the flag stays true.
                if (userDoc != null && !AreDeviceAndAppServicesInitialized)
                {
                    otherServicesInitTaskList.Add(HealthKitService.Initialize());
                    otherServicesInitTaskList.Add(BgmDeviceService.CreateAndInitialize(BgmDeviceService.BgmDeviceServiceType.AccuChekGuide));
                    AreDeviceAndAppServicesInitialized = true;
                }

                // Every queued task is awaited together. The first failure reaches the catch
                // below, which logs it.
                await Task.WhenAll(otherServicesInitTaskList);

                if (DeviceManager?.AvailableDevices != null
                    && DeviceManager.AvailableDevices.Any())
                {
                    var deviceMessage = new DeviceManagerMessage() { AvailableDevices = DeviceManager.AvailableDevices };
                    IoCRegistry.Locate<IMessageQueue>(throwOnError: true)?.Send(deviceMessage);
                }

                // Also, set default IsLocaleSelected value to dafault - to be used for the selection
                if (!IDMDefaults.IsLocaleSelected)
                {
                    IDMDefaults.IsLocaleSelected = true;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error initializing data sync services", ex);
            }

            // This runs outside the try block, so it happens even after a failure above. It is not
            // awaited, and its errors are only logged.
            DeviceManager.ExecuteConnectDevicesOnAppearing().ContinueWithExceptionLogging("Errors during DeviceManager sync on appearing");
        }

        public async Task<StartSyncResult> InitLoggedUser(bool isFirstInit = false)
        {
            try
            {
                // With no AuthService, the result is an Unspecified failure instead of a sync
                // attempt.
                StartSyncResult result = AuthService != null
                    ? await AuthService.StartSync(isFirstInit)
                    : new StartSyncResult(isSuccess: false, error: StartSyncResult.StartSyncErrorType.Unspecified);

                // Connectivity is watched only while the docstore is not logged in, so a later
                // connection can retry the login.
                if (DocstoreManager != null && !DocstoreManager.IsLoggedIn() && ConnectivityService != null)
                {
                    ConnectivityService.ConnectivityChanged -= this.HandleConnectivityChange;
                    ConnectivityService.ConnectivityChanged += this.HandleConnectivityChange;
                }

                if (Repo != null)
                {
                    // The handler is removed, then added, so it is attached once per repository
                    // instance.
                    Repo.AuthChanged -= this.HandleAuthChanged;
                    Repo.AuthChanged += this.HandleAuthChanged;
                }

                return result;
            }
            catch (Exception ex)
            {
                // Errors are uploaded, and the method falls through to an Unspecified failure
                // result, so callers never see the exception.
                Logging.LogExceptionAndUploadToRaygun("Error starting slim sync", ex);
            }

            return new StartSyncResult(false, StartSyncResult.StartSyncErrorType.Unspecified);
        }

        private async void HandleAuthChanged(object sender, RepoAuthChangedEventArgs eArgs)
        {
            // Any authorization error or reported error triggers a forced session refresh, unless
            // BdAuthClient already flags a refresh-token error.
            if (eArgs.IsAuthorizationError || eArgs.Error != null)
            {
                if (AuthService != null && !BdAuthClient.IsRefreshTokenError)
                {
                    await AuthService.StartSync(forceRefreshSession: true);
                    Repo.IsLogoutCalledForRefreshToken = false;
                }
            }
        }

        public void UnSubscribeConectivityChange()
        {
            if (ConnectivityService != null)
            {
                ConnectivityService.ConnectivityChanged -= this.HandleConnectivityChange;
            }
        }

        private async void HandleConnectivityChange(object sender, ConnectivityChangedEventArgs eArgs)
        {
            // Only Android reacts to connectivity changes here. Other platforms ignore the event.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                if (eArgs.IsConnected)
                {
                    // When the docstore is not logged in, the login is retried. Once it succeeds
                    // the handler unsubscribes itself, and a logged-in user instead just restarts
                    // sync without a forced refresh.
                    if (DocstoreManager != null && !DocstoreManager.IsLoggedIn() && eArgs.IsConnected)
                    {
                        await InitLoggedUser(false);

                        // For Connectivity change of android
                        if (DocstoreManager.IsLoggedIn() && ConnectivityService != null)
                        {
                            ConnectivityService.ConnectivityChanged -= this.HandleConnectivityChange;
                        }
                    }
                    else
                    {
                        await AuthService?.StartSync(forceRefreshSession: false);
                    }
                }
                else
                {
                    // Losing the connection stops repository sync.
                    Repo.StopSync();
                }
            }
        }

        /// <summary>
        /// Each key is a record prefix, and its value is the age in days after which records are
        /// deleted.
        /// </summary>
        private void CleanUpTransientRecords()
        {
            // Record Types to purge and their corresponding lifespan in days
            var purgeList = new Dictionary<string, int>
            {
                {"trk", 14},
                {"evt", 1},
            };

            if (this.Repo != null)
            {
                foreach (var purgePrefix in purgeList)
                {
                    // The cutoff is now minus the lifespan. For "trk" that means records older
                    // than 14 days are removed. Each deletion runs without being awaited, and its
                    // errors go to Raygun tagged with a message.
                    Repo.DeleteAmplitudeEvents(purgePrefix.Key, new DateTimeOffset(DateTime.Now.AddDays(-1 * purgePrefix.Value)))
                        .ContinueWithExceptionHandler(ex =>
                        {
                            var msg = $"Error during purge of {purgePrefix.Key} events";

                            ex.Data.Add("message", msg);
                            RaygunService?.SendInBackground(ex);
                        });
                }
            }
        }

        /// <summary>
        /// The last sleep time, null before the first sleep, is passed so the stat events can take
        /// the time away into account.
        /// </summary>
        public async Task RecordAppStartStats()
        {
            try
            {
                if (UserProfileService != null &&
                    PersonalDataService != null)
                {
                    // Stats are recorded only when both the user profile and personal data
                    // services are available.
                    await PersonalDataService.UpdateUserStatEvents(lastSleepTimestamp);
                }
            }
            catch (Exception ex)
            {
                // Failures are sent to Raygun in the background and not rethrown, so the calling
                // lifecycle step continues.
                var msg = $"Error updating user app stat events";

                ex.Data.Add("message", msg);
                RaygunService?.SendInBackground(ex);
            }
        }

        public void StartAnalytics()
        {
            try
            {
                // The session is labeled with the state as it was before the caller's own
                // SetState. For example, on resume that label is usually Paused. The call is not
                // awaited.
                AnalyticsService?
                    .CreateSession(AnalyticsSessionType.ApplicationLaunch, _state.GetEnumDescriptionValue())
                    .ContinueWithExceptionLogging($"Error creating analytics session");
            }
            catch (Exception ex)
            {
                RaygunService?.SendInBackground(ex);
            }
        }

        public void StopAnalytics()
        {
            // The sleep time is recorded first, so it is set even if creating the background
            // session throws.
            lastSleepTimestamp = DateTimeOffset.Now;

            try
            {
                AnalyticsService.CreateSession(AnalyticsSessionType.ApplicationBackground, _state.GetEnumDescriptionValue())
                    .ContinueWithExceptionLogging($"Error stopping analytics");
            }
            catch (Exception ex)
            {
                RaygunService?.SendInBackground(ex);
            }
        }

        /// <summary>
        /// Reports the static flag, which is shared by every instance.
        /// </summary>
        public bool HasInitializedDataStorage()
        {
            return _hasInitializedDataStorage;
        }
    }
}
