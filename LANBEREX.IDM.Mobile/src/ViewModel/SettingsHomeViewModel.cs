/*
 * View model for the settings home screen. Each time the page appears it reloads the grouped
 * settings list from ISettingService and clears the tap guard. ManageSettingsCommand takes a
 * tapped Setting and picks a handler by comparing its Name with localized resource strings. Most
 * handlers navigate, often to SettingsHtmlContentViewModel with a SettingsParams that carries a
 * title and a page type. The shared IsAlreadyClicked flag stops repeat taps during the
 * password-reset and logout flows; only failure paths, the logout alert's No button, or the page
 * appearing again clear it. Debug entries reset onboarding state, revoke the session, or open log,
 * document and file views.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Model.Settings;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Auth;
using LANBEREX.IDM.Mobile.Services.Camera;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class SettingsHomeViewModel : BaseSettingsViewModel
    {
        /// <summary>
        /// Tap guard checked by ManageSettings before any dispatch. While it is true, every setting
        /// is ignored, not only logout and password reset, until one of the clearing paths runs.
        /// </summary>
        private bool IsAlreadyClicked = false;
        public ExclusiveRelayCommand<Model.Setting> ManageSettingsCommand { get; private set; }

        public ExclusiveRelayCommand OverrideCpoDocumentCommand { get; private set; }

        public string Title { get; set; }

        private ObservableCollection<GroupedSetting> _settingsSource;
        public ObservableCollection<GroupedSetting> SettingsSource
        {
            get { return _settingsSource; }
            set { Set(ref _settingsSource, value); }
        }

        private string _appVersion;
        public string AppVersion
        {
            get { return _appVersion; }
            set { Set(ref _appVersion, value); }
        }

        private string _debugVersion;
        public string DebugVersion
        {
            get { return _debugVersion; }
            set { Set(ref _debugVersion, value); }
        }

        private bool _isLoggingOut;
        /// <summary>
        /// True only while the logout call runs after Yes is chosen with connectivity. The finally
        /// block resets it even when logout throws.
        /// </summary>
        public bool IsLoggingOut {
            get { return _isLoggingOut; }
            set { Set(ref _isLoggingOut, value); }
        }

        /// <summary>
        /// These properties call IoCRegistry.Locate on every access, so each use resolves the
        /// service again rather than holding a cached instance.
        /// </summary>
        private IAuthService authService => IoCRegistry.Locate<IAuthService>();
        private Common.Mobile.Core.Services.SystemService.IThreadService threadService => IoCRegistry.Locate<Common.Mobile.Core.Services.SystemService.IThreadService>();
        private IAppStateManager appStateManager => IoCRegistry.Locate<IAppStateManager>();

        public SettingsHomeViewModel()
        {
            CheckSubOnBoarding = true;
			
            // The version text is built once, here, so the year in it is the year when the view
            // model was constructed.
            setAppVersionSource();

            OverrideCpoDocumentCommand = new ExclusiveRelayCommand(OverrideCpoDocument);
            ManageSettingsCommand = new ExclusiveRelayCommand<Setting>(async (setting) => await ManageSettings(setting));
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // The list is fetched again on every appearance. Clearing the guard here lets logout
            // and password reset be used again after returning to the page.
            SettingsSource = IoCRegistry.Locate<ISettingService>().GetSettingsList();
            IsAlreadyClicked = false;
        }

        private async Task ManageSettings(Setting setting)
        {
            // A null parameter does nothing, so a command fired without a selected item is
            // harmless.
            if (setting == null)
            {
                return;
            }
            
            // When the guard is set the whole chain is skipped, and the tap has no effect at all.
            if (!IsAlreadyClicked)
            {
				// Matching uses the localized display text, so a Setting only reaches a handler if
				// its Name equals the same resource value. The first equal branch wins, and a name
				// that matches none of them is silently ignored.
				if (setting.Name == AppResources.SettingsDevicesAndAppsOptionTitle)
					GoToDeviceAndApps();
				else if (setting.Name == AppResources.SettingsProfileTitle)
					GoToProfile();
                else if (setting.Name == AppResources.SettingsBookmarksText)
                    GoToBookmarks();
				else if (setting.Name == AppResources.LoginSetting)
				{
					// The flag is set before awaiting so a second tap while the reset flow runs is
					// ignored. It is cleared again only on failure, by the logout alert's No button
					// or its Yes button without connectivity, or when the page reappears.
					IsAlreadyClicked = true;
					await GoToResetPassword();
				}
				else if (setting.Name == AppResources.SettingsLogoutTitle)
				{
					// Set before the confirmation alert is shown; choosing No, or Yes without
					// connectivity, clears it, while otherwise choosing Yes leaves it set until the
					// page appears again.
					IsAlreadyClicked = true;
					await Logout();
				}
				else if (setting.Name == AppResources.NotificationsRemindersTitle)
					GoToNotificationsAndReminders();
				else if (setting.Name == AppResources.SettingsContactSupportTitle)
					GoToContactSupport();
				else if (setting.Name == AppResources.SettingsAppVersionTitle)
					GoToAppVersion();
				else if (setting.Name == AppResources.SettingsCEMark)
					GoToCEMark();
				else if (setting.Name == AppResources.SettingsOptOutTitle)
					GoToOptOut();
				else if (setting.Name == AppResources.SettingsTermsAndConditionsTitle)
					GoToTermsAndConditions();
				else if (setting.Name == AppResources.SettingsMedicalDisclaimerTitle)
					GoToMedicalDisclaimer();
				else if (setting.Name == AppResources.SettingsPrivacyHeader)
					GoToPrivacyNotice();
                else if (setting.Name == AppResources.SettingsUserManual)
                    GoToUserManual();
				else if (setting.Name == AppResources.DebugResetAppStateTitle)
					ResetAppState();
				else if (setting.Name == AppResources.DebugClearAuthTokensTitle)
					ClearAuthTokens();
				else if (setting.Name == AppResources.DebugAppLogTitle)
					ViewAppLog();
				else if (setting.Name == AppResources.DebugCPODocumentTitle)
					ViewCPODocument();
				else if (setting.Name == AppResources.DebugLocateDocumentTitle)
					LocateDocument();
                else if (setting.Name == AppResources.DebugOverrideCPODocumentTitle)
                    OverrideCpoDocument();
                else if (setting.Name == AppResources.DebugListFiles)
                    ListFiles();
                else if (setting.Name == AppResources.ScanUpcTitle)
                    await GoToQRScan();
                else if (setting.Name == AppResources.SettingsFaqs)
                    GoToFaqs();
                else if (setting.Name == AppResources.ContributorsText)
                    GoToContributors();
                else if (setting.Name == AppResources.AccountDeletionTitle)
                    GoToAccountDeletionPage();
                else if (setting.Name == AppResources.SettingsImprintTitle)
                    GoToImprint();
            }
        }

        void GoToImprint()
        {
            var _params = new SettingsParams
            {
                PageTitle = AppResources.SettingsImprintTitle,
                PageType = SettingsHTMLPageType.IMPRINT
            };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }

        void GoToContributors()
        {
            var _params = new SettingsParams
            {
                PageTitle = AppResources.ContributorsText,
                PageType = SettingsHTMLPageType.CONTRIBUTORS
            };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }

        private async Task GoToQRScan()
        {
            var cameraPermissionManager = IoCRegistry.Locate<ICameraPermissionManager>();
            if (await cameraPermissionManager.RequestCameraPermissionAsync())
            {
                // If the permission request returns false, nothing is shown and no navigation
                // happens. ProcessScanResults is handed over as the callback for the scanner page.
                navigationService.NavigateTo<UpcScannerViewModel>(ProcessScanResults, false);
            }
        }

        /// <summary>
        /// The scan result itself is not read; any result just pops the scanner page.
        /// </summary>
        private void ProcessScanResults(object sender, EventArgs scannerEventArgs)
        {
            navigationService.GoBack();
        }

        private void GoToBookmarks()
        {
            navigationService.NavigateTo<SavedContentViewModel>();
        }

        private void GoToNotificationsAndReminders()
        {
            navigationService.NavigateTo<NotificationsRemindersViewModel>();
        }

        public bool IsDebugModeEnabled
        {
            get
            {
                // Returns the same value as IsVerboseMode below; both read errorHandler.
                return errorHandler.IsVerboseMode();
            }
        }

        private void GoToDeviceAndApps()
        {
            navigationService.NavigateTo<DeviceViewModel>();
        }
		
		private void GoToProfile()
		{
			navigationService.NavigateTo<ProfileInfoViewModel>();
		}

        private async Task GoToResetPassword()
        {
            // On success the guard stays set until the page appears again. On a false result it is
            // cleared at once so the user can retry.
            if (!await authService.ResetPassword())
            {
                IsAlreadyClicked = false;
            }
        }
        /// <summary>
        /// Builds a Yes/No confirmation alert and returns the task from showing it. The actual
        /// logout runs later, inside the Yes handler, so awaiting this task does not mean logout
        /// has finished.
        /// </summary>
        private Task Logout()
        {
            var alertEventArgs = new AlertEventArgs
            {
                AlertType = AlertEventType.Other,
                Title = AppResources.LogoutConfirmationTitle,
                Message = AppResources.LogoutConfirmationMessage
            };
            alertEventArgs.Buttons.Add(new AlertButtonConfig(AlertButtonType.Confirm, AppResources.Yes, async () =>
            {
                // Without connectivity the logout is not attempted and only an alert is shown; the
                // tap guard is cleared so logout can be tried again.
                if (!RefreshHasInternetAccess())
                {
                    IsAlreadyClicked = false;
                    await notificationService.AlertAsync(AppResources.AuthConnectivityAlertTitle,
                        AppResources.AuthConnectivityAlertGenericMessage, AppResources.Ok);
                }
                else
                {
                    try
                    {
                        // The connectivity-unsubscribe message is sent before authService.Logout.
                        // NotifyClearAll runs only if Logout completes without throwing. Any
                        // exception in this block is logged and swallowed, so the caller never
                        // sees a logout failure.
                        IsLoggingOut = true;
                        // The null-conditional lets this step be skipped if no IMessageQueue is
                        // registered.
                        IoCRegistry.Locate<IMessageQueue>()?.Send(new UIStateMessage { IsConnectivityUnsubscribe = true });
                        await authService.Logout();
                        IoCRegistry.Locate<INotificationPlatform>().NotifyClearAll(null);
                    }
                    catch (Exception e)
                    {
                        errorHandler.LogError(this, $"Failure to logout", e);
                    }
                    finally
                    {
                        IsLoggingOut = false;
                    }
                }
                
            }));
            // Declining only clears the guard, so the logout entry can be tapped again.
            alertEventArgs.Buttons.Add(new AlertButtonConfig(AlertButtonType.Cancel, AppResources.No, () =>
            {
                IsAlreadyClicked = false;
            }));

            return notificationService.AlertAsync(alertEventArgs);
        }
        private void GoToContactSupport()
        {
            var _params = new SettingsParams { PageTitle = AppResources.SettingsContactSupportTitle, PageType = SettingsHTMLPageType.CONTACT_US };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }
        private void GoToAppVersion()
        {
            var _params = new SettingsParams { PageTitle = AppResources.SettingsAppVersionTitle, PageType = SettingsHTMLPageType.APP_VERSION };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }
        private void GoToCEMark()
        {
            var _params = new SettingsParams { PageTitle = AppResources.SettingsCEMark, PageType = SettingsHTMLPageType.CE_MARK };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }
        private void GoToOptOut()
        {
            var _params = new SettingsParams { PageTitle = AppResources.SettingsOptOutTitle, PageType = SettingsHTMLPageType.OPT_OUT };
            // The analytics event is queued before navigating, so it is recorded even when the
            // page is only opened.
            analyticsService.TrackEventInBackground("Email Preferences - Clicked");
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }
        private void GoToTermsAndConditions()
        {
            var _params = new SettingsParams { PageTitle = AppResources.SettingsTermsAndConditionsTitle, PageType = SettingsHTMLPageType.T_N_C };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }
        private void GoToMedicalDisclaimer()
        {
            var _params = new SettingsParams { PageTitle = AppResources.SettingsMedicalDisclaimerTitle, PageType = SettingsHTMLPageType.MEDICAL_DISCLAIMER };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }
        private void GoToPrivacyNotice()
        {
            // The page title uses SettingsPrivacyNoticeTitle, while the tap was matched against
            // SettingsPrivacyHeader.
            var _params = new SettingsParams { PageTitle = AppResources.SettingsPrivacyNoticeTitle, PageType = SettingsHTMLPageType.PRIVACY_NOTICE };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }
        private void GoToUserManual()
        {
            var _params = new SettingsParams { PageTitle = AppResources.SettingsUserManual, PageType = SettingsHTMLPageType.USER_MANUAL };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }
        private void GoToFaqs()
        {
            var _params = new SettingsParams { PageTitle = AppResources.SettingsFaqs, PageType = SettingsHTMLPageType.FAQS };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }

        void GoToAccountDeletionPage()
        {
            var _params = new SettingsParams { PageTitle = AppResources.AccountDeletionTitle, PageType = SettingsHTMLPageType.ACCOUNT_DELETION };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }

        private void ResetAppState()
        {
            // ContinueWith without options runs the continuation however Reset ends, so the flags
            // are cleared and the success alert is shown even if Reset faults. The async lambda's
            // task is not awaited, so this method returns before any of that happens.
            ContentSelectorService.Reset(true)
            .ContinueWith(async (task) =>
            {
                // Show the sub onboarding messages.
                appStateManager.IsNutritionOnBoardingDisplayed = false;
                appStateManager.IsVisionOnBoardingDisplayed = false;
                appStateManager.IsHealthMeasurementOnBoardingDisplayed = false;
                appStateManager.IsHeartHealthOnBoardingDisplayed = false;

                // The half-second pause comes before the success alert is shown.
                await sleepSemiAsync();

                notificationService.Alert(AppResources.ResetStateSucceeded, null, AppResources.Ok);
            });
        }

        /// <summary>
        /// Waits half a second.
        /// </summary>
        private static Task sleepSemiAsync()
        {
            // Delay of 500 milliseconds.
            return Task.Delay(500);
        }

        private void ClearAuthTokens()
        {
            // An async lambda stored in an Action becomes async void. Calling it returns at the
            // first await, so ClearAuthTokens finishes before the session is revoked, and its
            // caller cannot await or catch failures from RevokeSession.
            Action clearAuthTokens = async () =>
            {
                await authService.RevokeSession(false, false);
                await Task.Delay(500);
                // Shows the same ResetStateSucceeded text used by ResetAppState, after a 500 ms
                // wait.
                notificationService.Alert(AppResources.ResetStateSucceeded, null, AppResources.Ok);
            };
            clearAuthTokens();
            
        }

        private void ViewAppLog()
        {
            var _params = new SettingsParams { PageTitle = AppResources.DebugAppLogTitle, PageType = SettingsHTMLPageType.APP_LOG };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }

        public bool IsVerboseMode()
        {
            return errorHandler.IsVerboseMode();
        }

        /// <summary>
        /// Reloads the list the same way OnPageAppearing does, but leaves the tap guard unchanged.
        /// </summary>
        public void RefreshSettingsSource()
        {
            SettingsSource = IoCRegistry.Locate<ISettingService>().GetSettingsList();
        }

        private void ViewCPODocument()
        {
            var _params = new SettingsParams { PageTitle = AppResources.DebugCPODocumentTitle, PageType = SettingsHTMLPageType.CPO_DOCUMENT };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(_params);
        }

        private void LocateDocument()
        {
            navigationService.NavigateTo<DebugLocateDocumentViewModel>();
        }

        private void OverrideCpoDocument()
        {
            // Opened modally, unlike the pushed pages above. This same method is also bound
            // directly to OverrideCpoDocumentCommand.
            navigationService.NavigateToModal<DebugOverrideCpoViewModel>();
        }

        private void ListFiles()
        {
            navigationService.NavigateToModal<DebugListFilesViewModel>();
        }

        private void setAppVersionSource()
        {
            var prefixVersionTitle = AppResources.Version;
            var appVersion = SystemInfoService.GetApplicationVersion();
            var copyright = AppResources.Copyright;

            this.AppVersion = $"{prefixVersionTitle} {appVersion} {copyright} {DateTime.Now.Year.ToString()}";
        }
    }
}
