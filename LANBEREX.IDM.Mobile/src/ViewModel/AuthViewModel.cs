/*
 * Runs the sign-in step. When its page appears it starts the email authentication flow. Depending
 * on the result, it goes to the welcome, legal or region selection page, restarts authentication,
 * or starts user data storage. After a successful login, TimeElapsed checks repeatedly for the
 * user profile document until the docstore reports that user lookup sync is done or a local wait
 * runs out. It then records analytics, updates the locale and ToC dates, initializes device
 * services and opens the dashboard or onboarding. Sync events from RepoService drive SyncPercent
 * and can trigger that check again. The flags _timeElapsed, _navigationtoOnboardingDone,
 * _isUserLookUpSyncTimedout and _retryStatus decide whether each check goes ahead, retries or
 * stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Model.Landing;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Auth;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class AuthViewModel : BaseBottomlessViewModel
    {
        /// <summary>
        /// Progress as a fraction from 0.0 to 1.0, written only by OnSyncStatusChanged, which never
        /// lets it go down.
        /// </summary>
        private double _syncPercent;

        /// <summary>Gets the sync percent.</summary>
        /// <value>The sync percent.</value>
        public double SyncPercent
        {
            get => this._syncPercent;
            private set
            {
                this._syncPercent = value;
                // Raises the notification by hand because the setter is private and bindings only
                // see changes through this event.
                this.RaisePropertyChanged(nameof(this.SyncPercent));
            }
        }

        /// <summary>
        /// DoWithRetryAsync sets this to true just before it shows the lookup-failed alert, and
        /// ShowAuthWebControl clears it once authentication returns. While it is true,
        /// OnPageAppearing does not start another authentication.
        /// </summary>
        public bool isPopUpVisible { get; set; }

        /// <summary>
        /// True while a RetrySync loop is active. DoWithRetryAsync keeps calling TimeElapsed as
        /// long as it stays true, and a non-empty answer from the retry popup clears it, which ends
        /// the loop.
        /// </summary>
        private bool _retryStatus { get; set; }

        /// <summary>
        /// Set when the local wait in TimeElapsed runs out, so later checks pass the gate even if
        /// DocstoreManager never reports lookup sync done. Nothing in this class clears it.
        /// </summary>
        private bool _isUserLookUpSyncTimedout;

        /// <summary>
        /// Timeout in milliseconds for the user lookup sync
        /// </summary>
        protected int userLookUpSyncTimeoutSeconds = 5000;

        /// <summary>
        /// Popup used by RetrySync while the profile lookup is retried, and closed by TimeElapsed
        /// when a retried check succeeds.
        /// </summary>
        private IRetryAlert _retryAlert;

        /// <summary>Initializes a new instance of the <see cref="AuthViewModel" /> class.</summary>
        /// <param name="authService">The authentication service.</param>
        public AuthViewModel(IAuthService authService, IAppStateManager appStateManager)
        {
            this._authService     = authService;
            this._appStateManager = appStateManager;
            // Resolved from the service locator rather than injected like the other two
            // dependencies.
            this._retryAlert      = IoCRegistry.Locate<IRetryAlert>();

            // Build commands
            this._authCommand = new ExclusiveAsyncCommand<AuthServiceConfig>(this.ShowAuthWebControl);
        }

        private readonly IAuthService        _authService;
        private readonly IAppStateManager    _appStateManager;
        /// <summary>
        /// Wraps ShowAuthWebControl. OnPageAppearing, the failure branches and the retry failure
        /// paths all call Execute on it to restart login, and each call re-enters that method.
        /// </summary>
        private readonly ExclusiveAsyncCommand<AuthServiceConfig> _authCommand;
        /// <summary>The authentication configuration</summary>
        private AuthServiceConfig _config;
        /// <summary>Auth model instance with auth properties.</summary>
        private AuthModel         _authModel;

        /// <inheritdoc />
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // Navigation is expected to pass an AuthModel, because OnPageAppearing,
            // ShowAuthWebControl and the retry paths read and write its IsNewUser.
            this._authModel = parameters as AuthModel;
        }

        /// <inheritdoc />
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // Drops the region selection, legal and welcome pages from the navigation stack before
            // authentication begins.
            this.navigationService.RemovePage<RegionSelectionViewModel>();
            this.navigationService.RemovePage<LegalPageViewModel>();
            this.navigationService.RemovePage<WelcomePageViewModel>();
            // Paired with the unsubscribe in OnPageDisappearing, so progress is tracked only while
            // this page is shown.
            RepoService.SyncStatusChanged += this.OnSyncStatusChanged;

            // Starts authentication only when the command allows it and no lookup-failed alert is
            // open; that alert's own button restarts authentication.
            if((this._authCommand.CanExecute(null))&&! this.isPopUpVisible)
            {
                // Forces the login page without the email prompt. The new-user flag and locale
                // list come from the AuthModel given at navigation.
                this._config = new AuthServiceConfig
                {
                    DoForceLoginPage   = true
                    , IsNewUser        = this._authModel.IsNewUser
                    , DoShowEmailPrompt = false
                    , BaseLocaleList    = this._authModel.SupportedLocales
                };
                this._authCommand.Execute(this._config);
            }
        }

        /// <summary>
        /// True while TimeElapsed is waiting for user data. A sync-completed event re-runs the
        /// check only while this is set, and the delayed recheck also requires it.
        /// </summary>
        private bool _timeElapsed;
        /// <summary>
        /// Set once the dashboard or onboarding page has been opened; after that, a check that
        /// reaches the gate no longer navigates again.
        /// </summary>
        private bool _navigationtoOnboardingDone;


        /// <summary>
        /// Replaced at the start of every TimeElapsed call; the delayed recheck goes ahead only if
        /// this source has not completed.
        /// </summary>
        private TaskCompletionSource<bool> userLookUpSyncFailTask;


        /// <summary>
        /// Runs the authentication flow and branches on its result. Failure branches call the
        /// command again with the same config, so these paths loop until the user cancels, signs
        /// in, or is sent to another page.
        /// </summary>
        private async Task ShowAuthWebControl(AuthServiceConfig config)
        {
            // Read before authentication. With the default of 0 no timer is used and the user data
            // check runs straight after storage init.
            var slimSyncMaxTimeout = this.ConfigBuilder.GetAppConfiguration().GetInt("slim-sync-max-timeout",0);

            var result = await this._authService.AuthenticationWithEmail(config);
            // Cleared here so that a later page appearance can start authentication again.
            this.isPopUpVisible = false;
            // A null result counts as a cancel. The cancel event is chosen by the new-user flag,
            // and the user is sent back to the welcome page.
            if((null == result)||(true == result?.IsCancelled))
            {
                if (config.IsNewUser)
                {
                    this.AmplitudeService.SaveAmplitudeEntry("Create Account - Cancelled");
                }
                else
                {
                    this.AmplitudeService.SaveAmplitudeEntry("Login - Cancelled");
                }
                this.navigationService.NavigateTo<WelcomePageViewModel>();
            }
            else if(true == result.ShowToCPage)
            {
                // The user still has to accept the terms, so the flow is marked as a new user and
                // the AuthModel is passed on to the legal page.
                this._authModel.IsNewUser = true;
                this.navigationService.NavigateTo<LegalPageViewModel>(this._authModel);
            }
            else if(true == result.IsAuthRuleFailure)
            {
                this.AmplitudeService.SaveAmplitudeEntry("Auth - Failure");
                // Any retry after a rule failure is tracked as a login, not an account creation.
                config.IsNewUser = false;
                // A "406" anywhere in ErrorDescription selects the access-denied message and the
                // region reset path below.
                bool isAccessDenied = result.ErrorDescription.Contains("406");
                await this.notificationService.AlertAsync(new AlertEventArgs
                                                              {
                                                                  AlertType = AlertEventType.Error,
                                                                  Title     = AppResources.AuthFailedAlertTitle,
                                                                  Message   = isAccessDenied
                                                                                  ? AppResources.AuthUpsRuleFailedWith406ErrorMessage
                                                                                  : AppResources
                                                                                      .AuthRuleFailedErrorMessage,
                                                                  Buttons = new List<AlertButtonConfig>
                                                                            {
                                                                                new AlertButtonConfig(
                                                                                    AlertButtonType.Cancel,
                                                                                    AppResources
                                                                                       .AuthFailedAlertAckButton)
                                                                            }
                                                              });
                // If access is denied, the stored language preference is cleared and the user goes
                // back to region selection. Otherwise authentication runs again with the same
                // config.
                if (isAccessDenied)
                {
                    this.LocalPreferences.Remove("ILocalizePrefferedLanguages");
                    this.navigationService.NavigateTo<RegionSelectionViewModel>();
                }
                else
                {
                    this._authCommand.Execute(config);
                }
            }
            else if ((true != result?.IsAuthenticated))
            {
                // Check if the authentication has failed
                await this.notificationService.AlertAsync(new AlertEventArgs
                                                              {
                                                                  AlertType = AlertEventType.Error,
                                                                  Title     = AppResources.AuthFailedAlertTitle,
                                                                  Message   = AppResources.AuthFailedNewUserAlertMessage,
                                                                  Buttons = new List<AlertButtonConfig>
                                                                            {
                                                                                new AlertButtonConfig(
                                                                                    AlertButtonType.Cancel,
                                                                                    AppResources
                                                                                       .AuthFailedAlertAckButton)
                                                                            }
                                                              });
                // Any other unauthenticated result shows the generic failure alert and then
                // restarts authentication with the same config.
                this._authCommand.Execute(config);
            }
            else if (true == result?.IsAuthenticated)
            {
                //Start sync of sensitive data
                if (await this._appStateManager.InitUserDataStorage(true))
                {
                    //To prevent UserProfileDoc not found first time we reach onboarding page.
                    if (slimSyncMaxTimeout > 0)
                    {
                        // Both flags are reset before the check is scheduled, so a check left over
                        // from an earlier login cannot block navigation.
                        this._timeElapsed = false;
                        this._navigationtoOnboardingDone = false;
                        // The callback returns false, so the timer fires only once. For example, a
                        // value of 10 runs TimeElapsed once on a pool thread about ten seconds
                        // later.
                        Device.StartTimer(TimeSpan.FromSeconds(slimSyncMaxTimeout), () =>
                        {
                            Task.Run(async () => await this.TimeElapsed());
                            return false;
                        });
                    }
                    else
                    {
                        this._timeElapsed = false;
                        this._navigationtoOnboardingDone = false;
                        // Without a configured delay, the check is awaited directly.
                        await this.TimeElapsed();
                    }
                }
                else if(this.RefreshHasInternetAccess())
                {
                    // Launch front-end revocation with A0 Revocation API
                    await _authService.RevokeSession(false, false);
                }
            }
        }

        /// <summary>
        /// Delegate method to check if app has user related essential data
        /// </summary>
        public async Task<bool> TimeElapsed()
        {
            // RunContinuationsAsynchronously keeps continuations from running inline on whichever
            // thread completes this source.
            this.userLookUpSyncFailTask = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Marks the check as pending, which lets sync-completed events and the delayed recheck
            // call back in.
            this._timeElapsed = true;
            
            // Goes ahead only when the docstore has reported lookup sync done, or the local wait
            // has timed out, and navigation has not happened yet.
            if ((DocstoreManager.isuserLookupSyncDone || this._isUserLookUpSyncTimedout) && !this._navigationtoOnboardingDone)
            {
                // Cleared before the async work, so sync-completed events that arrive meanwhile do
                // not start a second run.
                this._timeElapsed = false;
                // A null profile sends control to the retry path below.
                var idmUser = await this.UserProfileService.GetUserDoc();
                if (null != idmUser)
                {
                    // Track success analytics event
                    if (this._config.IsNewUser
                        && false == string.IsNullOrEmpty(idmUser.SubjectId))
                    {
                        // The analytics event follows the config's new-user flag, and no event is
                        // sent when SubjectId is empty.
                        await this.AmplitudeService.SaveAmplitudeEntry("Create Account - Successful",
                                                                       idmUserId: idmUser.SubjectId);
                    }
                    else if (!this._config.IsNewUser
                          && false == string.IsNullOrEmpty(idmUser.SubjectId))
                    {
                        await this.AmplitudeService.SaveAmplitudeEntry("Login - Successful",
                                                                       idmUserId: idmUser.SubjectId);
                    }

                    
                    await this.UpdateSelectedLocale();
                    await this.TimeStampToCAndPrivacyPolicy();
                    // Assure that services are initialized
                    if (!this._appStateManager.AreDeviceAndAppServicesInitialized)
                    {
                        // HealthKit is initialized once. The flag lives on the app state manager,
                        // so later logins skip this step.
                        await IoCRegistry.Locate<IHealthKitService>().Initialize();
                        this._appStateManager.AreDeviceAndAppServicesInitialized = true;
                    }

                    await this.UpdateAttributesAsync(idmUser, true);
                    await IoCRegistry.Locate<IGoogleFitService>().RemoveGoogleFitRegisteredDeviceAsync();
                    // If this success came from the retry loop, the retry popup still open on the
                    // main thread is closed.
                    if (this._retryStatus)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                                                       {
                                                           this._retryAlert.CloseAlert();
                                                       });
                    }

                    // Opens the dashboard only when OnboardingCompletedOn is set and in the past,
                    // and the nickname is null or lacks the marker. For example, the nickname
                    // "jane__onboarding__" becomes "JANE__ONBOARDING__", which contains the
                    // marker, so the user goes to onboarding.
                    if (null != idmUser?.OnboardingCompletedOn
                        && idmUser.OnboardingCompletedOn <  DateTimeOffset.Now
                        &&
                        (null == idmUser?.NickName
                         ||  idmUser.NickName.ToUpper()
                                    .IndexOf("__ONBOARDING__", StringComparison.InvariantCulture) == -1))
                    {
                        this.navigationService.NavigateTo<DashboardHomeViewModel>();
                    }
                    else
                    {
                        this.navigationService.NavigateTo<OnboardingPageViewModel>();
                    }

                    // Blocks further navigation. Returning true ends DoWithRetryAsync's loop.
                    this._navigationtoOnboardingDone = true;
                    return true;
                }
                else
                {
                    // Don't have user data available yet, so retry.
                    if (this._retryStatus)
                    {
                        // Already inside the retry loop: returns false so DoWithRetryAsync pauses
                        // and calls again, rather than nesting another RetrySync.
                        return false;
                    }

                    return await this.RetrySync();
                }
            }
            
            // If the user data is not available yet,
            // wait for the sync to complete or time out and check again
            await Task.Run(async () =>
                {
                    // Blocks a pool thread for the configured milliseconds. Because this is
                    // awaited, the caller waits that long plus any recursive check. If the check
                    // is still pending, the timeout flag lets the recursive call pass the gate.
                    Task.Delay(this.userLookUpSyncTimeoutSeconds).Wait();
                    if (!this.userLookUpSyncFailTask.Task.IsCompleted && this._timeElapsed)
                    {
                        this._isUserLookUpSyncTimedout = true;
                        await this.TimeElapsed();
                    }
                }
            );
            // Returns false on this path whatever the recursive check did, so a retry loop calling
            // in here keeps looping until _retryStatus or a later call ends it.
            return false;
        }

        /// <summary>
        /// Retry sync alert message
        /// </summary>
        public async Task<bool> RetrySync()
        {
            try
            {
                // Set before the popup is queued so that the loop below starts.
                this._retryStatus = true;
               // The popup is queued on the main thread and not awaited, so it runs alongside the
               // retry loop. AuthMaxRetryCount goes to Display, and any non-empty return clears
               // _retryStatus, which stops the loop.
               Device.BeginInvokeOnMainThread(async () =>
                {
                    var retryPopUp = await this._retryAlert.Display(AppResources.AuthFailedAlertTitle,
                                                                           AppResources.UserLookupSyncFailedMessage,
                                                                           AppResources.RetryButtonLabel,
                                                                           AppResources.CancelLbl,
                                                                           AuthMaxRetryCount);
                if (!string.IsNullOrEmpty(retryPopUp))
                {
                    this._retryStatus = false;
                }
                });
               
                // Calls TimeElapsed about once a second while _retryStatus stays true.
                await this.DoWithRetryAsync(this.TimeElapsed, TimeSpan.FromSeconds(1));
            }
            catch (Exception)
            {
                // Any exception ends retrying and restarts authentication as an existing user with
                // the login page forced.
                this._retryStatus = false;
                this._authModel.IsNewUser = false;
                this._config.IsNewUser = false;
                this._config.DoForceLoginPage = true;
                this._authCommand.Execute(this._config);
            }
            // Always false; RetrySync's outcome shows up only through navigation or a new
            // authentication.
            return false;
        }

        /// <summary>
        /// Do with retry with sleep for defined tries
        /// </summary>
        /// <param name="action">Action to be retried</param>
        /// <param name="sleepPeriod">Sleep before each retry</param>
        public async Task DoWithRetryAsync(Func<Task<bool>> action, TimeSpan sleepPeriod)
        {
            // Each pass awaits the action and then pauses. For example, two failed checks and then
            // a success return after two one-second delays plus the time the checks take, which
            // can include TimeElapsed's own five-second wait.
            while (this._retryStatus)
            {
                var status = await action();
                if (status)
                {
                    // Success returns here without any alert.
                    return;
                }

                await Task.Delay(sleepPeriod);
            }

            // Reached when the loop ends because _retryStatus became false. It shows the
            // lookup-failed alert, whose button logs the error and restarts authentication as an
            // existing user.
            if (!this._retryStatus)
            {
                Device.BeginInvokeOnMainThread(async () =>
                                               {
                                                   var alertArgs = new AlertEventArgs
                                                                   {
                                                                       AlertType = AlertEventType.Error,
                                                                       Title     = AppResources.AuthFailedAlertTitle,
                                                                       Message   = AppResources.AuthExistingUserLookupFailedMessage,
                                                                       Buttons = new List<AlertButtonConfig>
                                                                                 {
                                                                                     new AlertButtonConfig(
                                                                                         AlertButtonType.Default,
                                                                                         AppResources
                                                                                            .AuthFailedAlertAckButton,
                                                                                         action: () =>
                                                                                                 {
                                                                                                     this.LogError("Login error : User data is null",
                                                                                                             null,
                                                                                                             null);
                                                                                                     this._config.IsNewUser        = false;
                                                                                                     this._authModel.IsNewUser     = false;
                                                                                                     this._config.DoForceLoginPage = true;
                                                                                                     this._authCommand.Execute(this._config);
                                                                                                 }
                                                                                                )
                                                                                 }
                                                                   };
                                                   // Set before the alert is shown, so OnPageAppearing
                                                   // does not start authentication while the alert is
                                                   // open.
                                                   this.isPopUpVisible = true;
                                                   await this.notificationService.AlertAsync(alertArgs);
                                               }
                                               );
            }
        }


        private async Task UpdateSelectedLocale()
        {
            // The preference is stored as JSON. A missing key leaves localize null and nothing
            // changes.
            var localizePreferences = this.LocalPreferences.Get("ILocalizePrefferedLanguages", (string)null);
            var localize            = localizePreferences != null
                                          ? JsonConvert.DeserializeObject<LocalizeConfig>(localizePreferences)
                                          : null;
            // The preferred locale is updated only when a culture name is present.
            if (!string.IsNullOrEmpty(localize?.CurrentCultureName))
            {
                await this.AppPreferencesService?.SetPreferredLocale(localize.CurrentCultureName);
            }
        }

        private async Task TimeStampToCAndPrivacyPolicy()
        {
            // Reads the latest ToC read date. A faulted task is logged and nothing is recorded.
            await this.PersonalDataService.GetLatestTocReadDate()
                      .ContinueWith(task =>
                                     {
                                         // The continuation is handed the task it follows. After
                                         // an exception, Result is never read.
                                         if (null != task)
                                         {
                                             if (null != task.Exception)
                                             {
                                                 this.LogError("Error getting user's last ToC read date", task.Exception, null);
                                                 return;
                                             }

                                             // Only a date other than DateTimeOffset.MinValue
                                             // leads to recording the current time for both ToC
                                             // and privacy policy, plus an acceptance event.
                                             if (task.Result != DateTimeOffset.MinValue)
                                             {
                                                 this.PersonalDataService?.AddToCReadDate(DateTimeOffset.Now);
                                                 this.PersonalDataService?.AddPrivacyReadDate(DateTimeOffset.Now);
                                                 // The timestamp is UTC in the yyyy-MM-dd HH:mm:ss
                                                 // format.
                                                 this.analyticsService.TrackEventInBackground(
                                                                                              "Terms of Service - Acceptance",
                                                                                              new Dictionary<string, string>
                                                                                              {
                                                                                                  {"Datetime", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")}
                                                                                              });
                                             }
                                         }
                                     }
                                    );
        }

        private void OnSyncStatusChanged(object sender, RepoSyncStatusChangedEventArgs e)
        {
            // Only pull and push-pull syncs affect the progress value.
            if (e.DirectionalStatus.Direction == SyncDirection.PushPull ||
                e.DirectionalStatus.Direction == SyncDirection.Pull)
            {
                double percent;
                // A completed sync counts as 1.0. Otherwise PercentCompleted is scaled, so 45
                // becomes 0.45.
                if (e.DirectionalStatus.IsSyncCompleted())
                {
                    percent = 1.0;
                }
                else
                {
                    percent = (e.DirectionalStatus.PercentCompleted() / 100.0);
                }

                // Keeps the value from going down: after 0.6, a later 0.4 is ignored.
                if (percent >= this.SyncPercent)
                {
                    this.SyncPercent = percent;
                }
            }

            // A completed sync in any direction re-runs the check while it is pending. The call is
            // not awaited, so the handler returns at once.
            if (e.DirectionalStatus.IsSyncCompleted() && this._timeElapsed)
            {
                this.TimeElapsed();
            }
        }

        /// <inheritdoc />
        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            // Undoes the subscription from OnPageAppearing, so a later appearance does not add a
            // second handler.
            RepoService.SyncStatusChanged -= this.OnSyncStatusChanged;
        }
    }
}
