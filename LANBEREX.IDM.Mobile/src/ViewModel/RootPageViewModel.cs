/*
 * Decides where the app goes at launch and on resume, based on the app state manager. Appearing
 * resets the navigation guard and acts on the current state. An uninitialized state subscribes to
 * StateChanged; initialized, started or paused states call GoNext; an error state shows the fatal
 * error page. GoNext waits for the start animation and the navigation parameters, and blocks
 * unsupported app versions with a repeating upgrade prompt. It then sends users without a profile
 * to the welcome page and others to the dashboard, while GoToDestination and navigatedAway allow
 * one destination navigation per appearance.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.Reporting;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class RootPageViewModel : BaseBottomlessViewModel
    {
        #region - Variables -

        /// <summary>
        /// Set by the first GoToDestination call and on disappearing; while true, GoNext and
        /// GoToDestination do nothing until OnPageAppearing resets it.
        /// </summary>
        private bool navigatedAway;
        /// <summary>
        /// Guards the check-and-set of navigatedAway in GoToDestination, so two concurrent GoNext
        /// runs cannot both navigate.
        /// </summary>
        private readonly object navigateLock = new object();
        /// <summary>
        /// True once OnNavigationStarted has run; lets GoNext stop waiting even when no target Type
        /// was passed.
        /// </summary>
        private bool parametersProcessed;
        /// <summary>
        /// Last state handled through StateChanged; repeated events with the same state are
        /// ignored.
        /// </summary>
        private AppStateManagerState lastAppState;

        #endregion

        #region - Properties -

        /// <summary>
        /// Resolved from the IoC registry on every access; a null result skips state handling on
        /// appear and disappear.
        /// </summary>
        private IAppStateManager appStateManager => IoCRegistry.Locate<IAppStateManager>();
        public Type InitialNavigationTarget { get; set; }
        /// <summary>
        /// While false, GoNext returns at once without locking, so a state change that arrives
        /// earlier produces no navigation.
        /// </summary>
        public bool IsAnimationCompleted { get; set; }
        #endregion

        #region - Constructor -

        public RootPageViewModel()
        {
            DoesListenForToastMessages = false;
        }

        #endregion

        #region - Overrides -

        public override bool LogPageView => false;

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            
            // Only a Type is taken as a target; other parameters are ignored but still count as
            // processed.
            if (parameters != null && parameters is Type)
            {
                InitialNavigationTarget = parameters as Type;
            }
            
            parametersProcessed = true;
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // Reset on each appearance so a returning page can navigate again, and so any next
            // event other than Uninitialized gets handled.
            navigatedAway = false;
            lastAppState = AppStateManagerState.Uninitialized;
            
            // handle state change on resume
            if (appStateManager != null)
            {
                // The current state is handled directly without updating lastAppState, so a later
                // event with the same state can still trigger GoNext.
                DoOnAppStateChanged(appStateManager.GetState());
            }
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            // Marks the page as left, so a GoNext still running does not navigate after it
            // disappears.
            navigatedAway = true;
            //Remove the listener
            if (appStateManager != null)
            {
                // Pairs with the subscription made for the Uninitialized state.
                appStateManager.StateChanged -= OnAppStateChanged;
            }

            // Trigger tracking of some events
            if (SystemInfoService.IsIOSDevice())
            {
                ((RaygunServiceBase)IoCRegistry.Locate<IRaygunService>()).AttachPulse();
            }
        }

        #endregion

        #region - Private Methods -

        private void OnAppStateChanged(object sender, AppStateEventArgs e)
        {
            // Drops consecutive duplicates: Started followed by Started runs GoNext only once.
            if (lastAppState != e.State)
            {
                DoOnAppStateChanged(e.State);
                lastAppState = e.State;
            }
        }
        
        void DoOnAppStateChanged(AppStateManagerState state)
        {
            switch (state)
            {
                case AppStateManagerState.Uninitialized:
                    // keep watching
                    appStateManager.StateChanged -= OnAppStateChanged;
                    // Removing before adding keeps a single subscription even when this case runs
                    // repeatedly.
                    appStateManager.StateChanged += OnAppStateChanged;
                    break;

                case AppStateManagerState.Initialized:
                case AppStateManagerState.Started:
                case AppStateManagerState.Paused:
                    // Not awaited; the continuation logs exceptions. The target recorded from the
                    // navigation parameters is passed on.
                    GoNext(InitialNavigationTarget).ContinueWithExceptionLogging("Error processing app state change");
                    break;
                    
                case AppStateManagerState.Error:
                    GoToFatalErrorCommand.Execute(null);
                    break;
            }
        }
        

        public async Task GoNext(Type navTarget)
        {
            // These two early exits sit outside the try, so they return without taking or
            // releasing the lock.
            if(navigatedAway)
            {
                return;
            }

            // Whole process is held off until animation is completed
            if (!IsAnimationCompleted)
                return;
            
            try
            {
                // Held until the finally below, which also runs on every early return inside the
                // try.
                await Lock();

                // Checked again after the lock, because another run may have navigated while this
                // one waited.
                if (navigatedAway)
                {
                    return;
                }
                
                //Wait briefly for the navigation parameters to be processed
                int waitCount = 0;
                // Polls at most 10 times at 100 ms, about one second, until a target Type arrives
                // or OnNavigationStarted has run.
                while (InitialNavigationTarget == null && !parametersProcessed && waitCount < 10)
                {
                    await Task.Delay(100);
                    waitCount += 1;
                }

                // The state is read again rather than reusing the one that triggered the call,
                // since it may have changed during the waits.
                AppStateManagerState startupState = appStateManager.GetState();
                if (startupState == AppStateManagerState.Error)
                {
                    GoToDestination(navigationService.GetKey<FatalErrorViewModel>());
                    return;
                }
                
                
                if (startupState == AppStateManagerState.Initialized || startupState == AppStateManagerState.Started || 
                    startupState == AppStateManagerState.Paused)
                {
                    // A missing setting gives null and skips the version check.
                    var unsupportedVersions = ConfigBuilder.GetAppConfiguration().GetJson<List<string>>("app-unsupported-versions",
                        null);
                    if(unsupportedVersions != null && unsupportedVersions.Any() && unsupportedVersions.Where(version =>
                    {
                        // The app version is cut at the first '-' before parsing, so "3.2.0-beta"
                        // becomes 3.2.0, and it must equal a listed version exactly;
                        // System.Version treats "3.2" and "3.2.0" as different. A version that
                        // cannot be parsed throws and ends in the fatal error path.
                        return new Version(SystemInfoService.GetApplicationVersion()?.Split('-').FirstOrDefault()).CompareTo(new Version(version)) == 0;
                    }).ToList().Count > 0)
                    {
                        // OnUpgrade returns only after a store link was launched; GoNext then
                        // stops without navigating.
                        await OnUpgrade();
                        return;
                    }


                    SystemInfoService.EnableVersionTracking();
                    // A null user doc means there is no profile yet, which routes to the welcome
                    // flow.
                    var user = await UserProfileService?.GetUserDoc();

                    // Ensure that if the requested destination isn't accessible without the internet, then we show the
                    // no internet page first
                    if (user == null)
                    {
                        // Records an "App Launched" analytics entry for users without a profile.
                        AmplitudeService.SaveAmplitudeEntry("App Launched");
                        // The welcome page requires internet, so without it GoToDestination opens
                        // the no-internet page instead.
                        GoToDestination(navigationService.GetKey<WelcomePageViewModel>(), true);
                    }
                    else
                    {
                        // The dashboard is set first; a requested target is pushed on top of it,
                        // and otherwise open modal pages are closed.
                        GoToDestination(navigationService.GetKey<DashboardHomeViewModel>());

                        if (navTarget != null)
                        {
                            // This push does not go through GoToDestination, so the navigatedAway
                            // guard does not apply to it.
                            navigationService.NavigateTo(navigationService.GetKey(navTarget));
                        }
                        else
                        {
                            navigationService.CloseAllModalPages();
                        }
                    }
                }
                else
                {
                    // keep watching
                    appStateManager.StateChanged -= OnAppStateChanged;
                    appStateManager.StateChanged += OnAppStateChanged;
                }
            }
            catch (Exception e)
            {
                LogError("Could not determine initial application flow - defaulting to fatal error screen", e);
                // Any failure in the flow, including a bad version string, ends on the fatal error
                // page.
                GoToFatalErrorCommand.Execute(null);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Only the first call per appearance navigates: the flag is checked and set under
        /// navigateLock, so later calls return silently.
        /// </summary>
        private void GoToDestination(string pageKey, bool internetRequired = false, object parameter = null)
        {
            lock(navigateLock)
            {
                if(navigatedAway)
                {
                    return;
                }
                navigatedAway = true;

                // The fallback page receives the same parameter the destination would have
                // received.
                if(internetRequired && !HasInternetAccess)
                {
                    navigationService.NavigateTo<LandingNoInternetViewModel>(parameter);
                }
                else
                {
                    navigationService.NavigateTo(pageKey, parameter);
                }
            }
        }

        /// <summary>
        /// Loops until a store link is launched without an exception; cancelling or dismissing the
        /// alert shows it again, so the user cannot get past it.
        /// </summary>
        private async Task OnUpgrade()
        {
            AlertButtonConfig buttonClicked = null;
            while (true)
            {
                buttonClicked = await notificationService.AlertAsync(AppResources.UpgradeTitle,
                                                                AppResources.UpgradeMessage,
                                                               AppResources.UpgradeNow, AlertEventType.Error);

                // A null result counts as Cancel and shows the prompt again.
                if (buttonClicked == null || buttonClicked.ButtonType == AlertButtonType.Cancel)
                {
                    continue;
                }

                string url;
                var config = ConfigBuilder.GetAppConfiguration()
                    .GetJson<AppUpgradeUrls>("app-upgrade-urls", null);
                try
                {
                    // Configured links are used only when both platform links are present;
                    // otherwise built-in links are picked by region and platform.
                    if (config != null && config.iOSStoreUrl != null && config.AndroidStoreUrl != null)
                    {
                        if (!SystemInfoService.IsAndroidDevice())
                        {
                            url = config.iOSStoreUrl;
                            // An empty or unexpected configured link is logged but still launched;
                            // the Android branch does the same.
                            if (string.IsNullOrEmpty(url) || (!url.Equals("https://apps.store.example/app/companion-us") && !url.Equals("https://apps.store.example/app/companion-intl")))
                            {
                                LogError($"Error in iOS Store url for {(appStateManager.IsUS() ? "US":"oUS")}");
                            }
                        }
                        else
                        {                         
                            url = config.AndroidStoreUrl;
                            if (string.IsNullOrEmpty(url) || (!url.Equals("https://play.store.example/app/companion-us") && !url.Equals("https://play.store.example/app/companion-intl")))
                            {
                                LogError($"Error in Android Store url for {(appStateManager.IsUS() ? "US" : "oUS")}");
                            }
                        }
                    }
                    else
                    {
                        // Region comes from the app state manager; every non-Android device gets
                        // the iOS store link.
                        if(appStateManager.IsUS())
                        {
                            if (!SystemInfoService.IsAndroidDevice())
                            {
                                url = "https://apps.store.example/app/companion-us";
                            }
                            else
                            {
                                url = "https://play.store.example/app/companion-us";
                            }
                        }
                        else
                        {
                            if (!SystemInfoService.IsAndroidDevice())
                            {
                                url = "https://apps.store.example/app/companion-intl";
                            }
                            else
                            {
                                url = "https://play.store.example/app/companion-intl";
                            }
                        }
                    }

                    // A launch failure is caught below, logged, and the prompt is shown again.
                    IoCRegistry.Locate<IDeepLinkHandler>().LaunchUrl(url);
                }
                catch (Exception e)
                {
                    LogError("Error in App upgrade url", e);
                    continue;
                }
                break;
            }
        }
        #endregion
    }
}
