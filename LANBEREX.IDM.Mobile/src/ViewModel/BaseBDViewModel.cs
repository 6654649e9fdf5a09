using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Config;
using GalaSoft.MvvmLight;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.EventLogService;
using LANBEREX.Common.Mobile.Core.Services.Reporting;
using LANBEREX.IDM.Mobile.Utils;
using System.Text.RegularExpressions;
using LANBEREX.Docstore.Content.Helpers;
using System.Reflection;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using System.Runtime.CompilerServices;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;


namespace LANBEREX.IDM.Mobile.ViewModel
{
    /// <summary>
    /// Abstract base for screen view models. Most services are located on every access with
    /// ignoreException: true, so a service that is not registered surfaces as null at the call site
    /// rather than at construction.
    /// </summary>
    public abstract class BaseBDViewModel : ViewModelBase, IDisposable
    {
        public const string LocaleKey = "Locale";
        public EventHandler<ToastableMessage> DisplayToast;
   
        IDeviceManager deviceManager;
        
        /// <summary>
        /// Located once on first access and cached. A null result is not cached, so the lookup
        /// repeats until it succeeds.
        /// </summary>
        private IDeviceManager DeviceManager => 
            deviceManager ?? (deviceManager = IoCRegistry.Locate<IDeviceManager>(ignoreException: true));

        IDocstoreManager docstoreManager;

        private IDocstoreManager DocstoreManager =>
            docstoreManager ?? (docstoreManager = IoCRegistry.Locate<IDocstoreManager>(ignoreException: true));

        public bool IsExecuting { get; set; }

        public bool DoesListenForToastMessages { get; set; }

        /// <summary>
        /// Returns false both when sync is finished and when any step throws. Callers cannot tell
        /// "not in progress" from "status unknown".
        /// </summary>
        public async Task<bool> IsSlimSyncInProgress(LANBEREX.Docstore.Models.IdmUser userDoc = null)
        {
            bool slimSyncInProgress = false;
            try
            {
                // A caller that already holds the user doc can pass it in to skip the extra fetch.
                if (userDoc == null)
                {
                    // If UserProfileService is null, the null-conditional yields a null task, and
                    // awaiting it throws. That exception is caught below and the method returns
                    // false.
                    userDoc = await this.UserProfileService?.GetUserDoc();
                }

                // If the user doc is still null, this line throws and the result stays false.
                bool _onboardingCompleted = userDoc.OnboardingCompletedOn.HasValue;
                bool _slimSyncCompleted = DocstoreManager.SlimSyncEnd.HasValue;

                /* Slim sync is in progress when Doctor Onboarding is NOT completed and 
                 * _slimSyncCompleted is not done ie. _slimSyncEnd is null signifying not yet completed.
                    */
                slimSyncInProgress = (!_onboardingCompleted) && (!_slimSyncCompleted);
            }
            catch (Exception e)
            {
                LogError("Error getting slim sync status", e); 
            }
            return slimSyncInProgress;
        }

        protected IBGEventDataService bgEventDataService => 
            IoCRegistry.Locate<IBGEventDataService>(ignoreException: true);

        protected IConnectivity connectivityService =>
            IoCRegistry.Locate<IConnectivity>(ignoreException: true);

        public async Task CheckUserOnboardingStatus()
        { 
            try
            {
                var savedUser = await this.UserProfileService?.GetUserDoc();
                // The second test already covers the first, since a null user makes the
                // null-conditional yield null. A missing user doc still enters this branch.
                if (savedUser == null || savedUser?.OnboardingCompletedOn == null)
                {
                    // The value is negated, so the local's name is the opposite of what it holds.
                    // It is true when slim sync is not in progress. Navigation below therefore
                    // happens only after slim sync is done or onboarding is already complete.
                    var isSlimSyncInProgress = !await IsSlimSyncInProgress(savedUser);

                    var onboardingContent = await this.ContentSelectorService.GetOnboardingQuiz();
                    if (onboardingContent == null)
                    {
                        LogError("Unable to get OnBoarding workflow document.");
                    }
                    else if (isSlimSyncInProgress && this.navigationService.GetCurrentViewModel().GetType() == typeof(DashboardHomeViewModel))
                    {
                        this.navigationService.NavigateTo<OnboardingPopupViewModel>(onboardingContent);
                    }
                }
            }
            catch (Exception e)
            {
                LogError("Unable to verify user's onboarding status", e);
            }
        }

        /// <summary>
        /// Each date is written only when its list is null. An empty but non-null list is left
        /// alone. With no UserStats document at all, both dates are added.
        /// </summary>
        protected async Task UpdateLegalDatesIfEmpty()
        {
            try
            {
                // int.MaxValue asks for every stored UserStats document, but only the first one is
                // examined.
                var existingUserStats = RepoService.GetAllDocumentsOfType<LANBEREX.Docstore.Models.UserStats>(int.MaxValue);
                var userStat = existingUserStats?.FirstOrDefault();
                if (userStat?.PrivacyReadDates == null)
                {
                    // The two writes run one after the other. If the privacy write throws, the
                    // terms date is skipped until the next call.
                    await PersonalDataService.AddPrivacyReadDate(DateTimeOffset.Now);
                }

                if (userStat?.TocReadDates == null)
                {
                    await PersonalDataService.AddToCReadDate(DateTimeOffset.Now);
                }
            }
            catch (Exception e)
            {
                LogError("Unable to update the legal dates for new users ", e);
            }
        }

        /// <summary>
        /// Helper method to throttle navigation
        /// </summary>
        /// <param name="navigate">A delegate to perform the navigation.</param>
        protected void Navigate(Action navigate)
        {
            // The flag is a plain bool with no locking, so this guards against nested or repeated
            // taps on one thread, not concurrent threads.
            if (IsExecuting) return;

            try
            {
                IsExecuting = true;

                navigate.Invoke();                
            }
            catch (Exception ex)
            {
                LogError("Error during page navigation ", ex);
            }
            finally
            {
                //just in case.
                IsExecuting = false;
            }
        }

        /// <summary>
        /// Helper method to get Content String via ContentfulService based on referenceID
        /// Unescapes the contentfulDefaultText if the retrieved value is null, empty, or whitespace
        /// Catches and logs any uncaught exceptions, but does not throw them
        /// </summary>
        /// <param name="referenceID">Id of the reference on Contentful, as defined on the Reference Entry</param>
        /// <param name="defaultText">Fallback text to be returned if no string can be retrieved from Contentful</param>
        /// <returns>Content string from the given model</returns>
        protected string GetStringFromReferenceLookup(string referenceID, string defaultText)
        {
            var replaceStringWithoutEscapeSequence = Regex.Unescape(defaultText);
            try
            {
                var refContent = ContentService.GetStringFromReferenceLookup(referenceID);
                // An empty result falls back to the default, but a whitespace-only string from the
                // service is returned as is.
                if (!string.IsNullOrEmpty(refContent))
                    return refContent;
            }
            catch (Exception e)
            {
                LogError("error getting string from ReferenceLookup ", e);
            }
            return replaceStringWithoutEscapeSequence;
        }
        public bool IsSiteRotationAvailable => FeatureEnabledService.IsSiteRotationEnabled();
        public bool IsReminderAvailable => FeatureEnabledService.IsReminderEnabled();
        public bool IsUserUnderDiGAProgramActive => FeatureEnabledService.IsUserInDiGAProgram();
        public bool IsCSVReportAvailable => FeatureEnabledService.IsCSVReportAvailable();
        public bool IsA1CLevelAvailable => ConfigBuilder.GetAppConfiguration().GetBool("a1c-settings-enabled", false);

        /// <summary>
        /// This reads and deserialises the configuration JSON on every get. If the key is missing,
        /// the default of null leaves healthKitSettings null, and the property returns false.
        /// </summary>
        public bool IsHealthKitStepsAvailable
        {
            get 
            {
                var healthKitSettings = ConfigBuilder.GetAppConfiguration().GetJson<LANBEREX.Docstore.Auth.HealthKitOptions>("appconfiguration-healthkit-options", null);
                var dataTypeSupported = healthKitSettings?.SupportedDataTypes;
                if (dataTypeSupported == null)
                    return false;
               return dataTypeSupported.Contains("steps");
            }
        } 
        
        /// <summary>
        /// This has the same lookup as IsHealthKitStepsAvailable but checks the "bg" entry instead.
        /// </summary>
        public bool IsHealthKitBGAvailbale
        {
            get
            {
                var healthKitSettings = ConfigBuilder.GetAppConfiguration().GetJson<LANBEREX.Docstore.Auth.HealthKitOptions>("appconfiguration-healthkit-options", null);
                var dataTypeSupported = healthKitSettings?.SupportedDataTypes;

                if (dataTypeSupported == null)
                    return false;
                return dataTypeSupported.Contains("bg");
            }
        }

        public bool IsGoalsAvailable => ConfigBuilder.GetAppConfiguration().GetBool("goals-enabled", false);

        #region Country & Language Info for Content and Messaging

        /// <summary>
        /// Gets the name of the country the user selected as their country of residence during onboarding.
        ///
        /// If a localized resource exists for the country then return that, otherwise return the
        /// display name of the selected region.
        /// </summary>
        /// <returns>The display name.</returns>
        protected string CountryDisplayName
        {            
            get
            {
                var name = string.Empty; 
                var currentCountry = ConfigBuilder.SelectedRegionSelection.Country;
                name = ResourceManager.GetString("CountrySelection" + currentCountry);
                if (string.IsNullOrEmpty(name))
                    name = ConfigBuilder.SelectedRegionSelection.DisplayName;
                
                return name;
            }         
        }
        protected string CountryName => ConfigBuilder.GetAppConfiguration().GetString("application-options-country-name", null);
        
        protected string CountryCode => ConfigBuilder.SelectedRegionSelection.Country;
        
        protected string CountryRegion => ConfigBuilder.GetAppConfiguration().GetString("country-region", null);

        protected string CdeluUrl => ConfigBuilder.GetAppConfiguration().GetString("cde-look-up-url", null);

        protected bool IsPDRDisclaimerAvailable => ConfigBuilder.GetAppConfiguration().GetBool("pdr-disclaimer-available", false);

        public bool IsHealthierOptionsAvailable => ConfigBuilder.GetAppConfiguration().GetBool("healthier-option-enabled", false);
        #endregion
        

        #region Feature availability based on config
        public bool IsPDRReportAvailable => ConfigBuilder.GetAppConfiguration().GetBool("pdr-enabled", false);

        public bool IsBGLoggingAvailable => ConfigBuilder.GetAppConfiguration().GetBool("bg-log-enabled", false);

        public bool IsCDEAvailable => ConfigBuilder.GetAppConfiguration().GetBool("cde-look-up-enabled", false);

        public bool IsNutritionAvailable => ConfigBuilder.GetAppConfiguration().GetBool("nutrition-enabled", false);

        public bool IsMealSetAvailable => ConfigBuilder.GetAppConfiguration().GetBool("mealset-enabled", false);

        public bool IsStepsAvailable  => ConfigBuilder.GetAppConfiguration().GetBool("steps-look-up-enabled", false); 

        public bool IsRecipeSearchAvailable => ConfigBuilder.GetAppConfiguration().GetBool("recipe-search-enabled", false);

        public bool IsLearnSearchAvailable => ConfigBuilder.GetAppConfiguration().GetBool("learn-search-enabled", false);

        public bool IsDiabetesFandQAvailable => ConfigBuilder.GetAppConfiguration().GetBool("diabetes-faq-enabled", false);

        public bool IsFAQAvailable => FeatureEnabledService.IsFAQAvailable();

        public bool IsDiabetesQandAAvailable => ConfigBuilder.GetAppConfiguration().GetBool("diabetes-qna-enabled", false);

        /// <summary>
        /// Defaults to 0 when the key is absent.
        /// </summary>
        public int AuthMaxRetryCount => ConfigBuilder.GetAppConfiguration().GetInt("auth-maxRetry-count", 0);

        public bool IsContentLibraryAvailable => ConfigBuilder.GetAppConfiguration().GetBool("content-library-available", false);

        public bool IsInsulinLogEnabled => ConfigBuilder.GetAppConfiguration().GetBool("insulin-log-enabled", false);
        public bool IsBGGraphEnabled => ConfigBuilder.GetAppConfiguration().GetBool("bg-graph-enabled", false);
        public bool IsInsulinGraphEnabled => ConfigBuilder.GetAppConfiguration().GetBool("insulin-graph-enabled", false);
        public bool IsStepsGraphEnabled => ConfigBuilder.GetAppConfiguration().GetBool("steps-graph-enabled", false);

        public bool IsGoogleFitEnabled => FeatureEnabledService.IsGoogleFitEnabled();
        public bool IsAppleHealthKitEnabled => FeatureEnabledService.IsAppleHealthKitEnabled();
        public bool IsReccomendedForYouAvailable => FeatureEnabledService.IsReccomendedForYouAvailable();

        public MigrationStatusType BGStatus
        {
            get => _bgStatus;
            set
            {
                _bgStatus = value;
                RaisePropertyChanged(nameof(BGStatus));
            }
        }

        public MigrationStatusType FhirR4MigrationStatus
        {
            get => _fhirR4MigrationStatus;
            set
            {
                _fhirR4MigrationStatus = value;
                RaisePropertyChanged(nameof(FhirR4MigrationStatus));
            }
        }
        public double MigrationStatusInPercentage
        {
            get => _migrationStatusInPercentage;
            set
            {
                _migrationStatusInPercentage = value;
                RaisePropertyChanged(nameof(MigrationStatusInPercentage));
            }
        }

        /// <summary>
        /// Unlike the neighbouring properties, this setter raises no PropertyChanged, so bindings
        /// do not see changes to it.
        /// </summary>
        public bool CheckSubOnBoarding
        {
            get { return _checkSubOnboarding; }
            set
            {
                _checkSubOnboarding = value;
            }
        }
        #endregion
        #region BaseBD ViewModel
        public DateTimeOffset StartLoadDateTime { get; set; } = DateTimeOffset.Now;

        private bool _isReady = true;
        private bool _hasInternetAccess = true;
        /// <summary>
        /// Allows one holder at a time. Lock and ReleaseLock must be called in pairs, because an
        /// unmatched Release raises the count above 1 and lets two holders in.
        /// </summary>
        protected readonly SemaphoreSlim viewmodelSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Commands are created once here. Each ExclusiveRelayCommand wraps a lambda that reads the
        /// service on every run, so the services only need to be registered by the time a command
        /// executes.
        /// </summary>
        protected BaseBDViewModel()
        {
            weakPropertyChanged = new List<WeakReference<PropertyChangedEventHandler>>();
            TopNavigationCommand = new ExclusiveRelayCommand<BDNavigationEnum>(TopNavigateTo);
            BottomNavigationCommand = new ExclusiveRelayCommand<Type>(BottomNavigateTo);
            DisplayToastCommand = new ExclusiveRelayCommand<ToastableMessage>(ShowToast);

            GoBackCommand = new ExclusiveRelayCommand(() => navigationService.GoBack());
            CloseAllModalCommand = new ExclusiveRelayCommand(() => navigationService.CloseAllModalPages());
            GoBackModalCommand = new ExclusiveRelayCommand(() => navigationService.GoBackModal());
            GoToLearnCommand = new ExclusiveRelayCommand(() => navigationService.NavigateTo<LearnHomeViewModel>());
            GoToSettingsCommand = new ExclusiveRelayCommand(GoToSettings);
            GoToGoalsCommand = new ExclusiveRelayCommand(() => navigationService.NavigateTo<Goals.GoalsHomeViewModel>());
            GoToRalrenorCommand = new ExclusiveRelayCommand(() => navigationService.NavigateTo<RalrenorHomeViewModel>());
            GoToDataLogCommand = new ExclusiveRelayCommand(() => navigationService.NavigateTo<LogDataViewModel>());
            GoToFatalErrorCommand = new ExclusiveRelayCommand(() => navigationService.NavigateTo<FatalErrorViewModel>());
            OpenUrlLinkCommand = new ExclusiveRelayCommand<string>(OpenLinkUrl);
            LogRaygunPageViewCommand = new ExclusiveRelayCommand<string>(LogRaygunPageView);
            DoesListenForToastMessages = true;
        }
        protected void ShowToast(ToastableMessage msg)
        {
            DisplayToast?.Invoke(this, msg);
        }

        /// <summary>
        /// Any caller can use this without an instance. Both services must be registered, because a
        /// null from either lookup throws when dereferenced.
        /// </summary>
        public static void ShowBasicPopup(string message)
        {
            var threadService = IoCRegistry.Locate<IThreadService>(ignoreException: true);
            var notificationService = IoCRegistry.Locate<INotificationService>(ignoreException: true);

            var args = new AlertEventArgs
            {
                AlertType = AlertEventType.Error,
                Title = AppResources.AppName,
                Message = message,
                Buttons = new List<AlertButtonConfig> { 
                    new AlertButtonConfig(AlertButtonType.Confirm,
                                          AppResources.Ok) }
            };

            threadService.InvokeOnMainThread(() =>
                                      notificationService.Alert(args)
                                     );
        }

        /// <summary>
        /// Short messages go to the toast queue, and longer ones go to a modal alert. With the
        /// default limit, an 81-character message becomes a popup. Null or empty messages are
        /// ignored.
        /// </summary>
        public static void ShowToastOrBasicPopup(string message, bool isDeleteStyle = false, int maxToastChars = 80)
        {
            if (string.IsNullOrEmpty(message)) return;

            if (message.Length > maxToastChars)
            {
                ShowBasicPopup(message);
            }
            else
            {
                var threadService = IoCRegistry.Locate<IThreadService>(ignoreException: true);
                var messageQueue = IoCRegistry.Locate<IMessageQueue>(ignoreException: true);
                var toast = new ToastableMessage()
                {
                    Message = message,
                    Type = (isDeleteStyle) ? ToastType.Deleted : ToastType.Saved,

                };

                // The message is sent on the main thread. Listeners registered in OnPageAppearing
                // then receive it and raise DisplayToast.
                threadService.InvokeOnMainThread(() =>
                                        messageQueue.Send(toast)
                                       );
            }
        }

        #endregion
        public override void Cleanup()
        {
            base.Cleanup();
        }

        /// <summary>
        /// An opportunity for a xamarin viewmodel to tell the navigation system that there is a new 
        /// viewmodel that should be used instead of the one that is being navigated to.
        /// </summary>
        /// <returns>if RouteTo is not empty, it contains the view model that the navigation system should navigate to instead.</returns>
        public virtual Task<Tuple<string,object>> ShouldReRoute()
        {
            return Task.FromResult(new Tuple<string,object>(string.Empty, null));
        }

        /// <summary>
        /// Called when a view is being created. Is called before the view has been created.
        /// </summary>
        public virtual void OnNavigationStarted(object parameters)
        {
            // This resets the page-load timer that LogRaygunPageView measures from. If it is not
            // reset, the reported load time covers the whole life of the view model.
            StartLoadDateTime = DateTimeOffset.Now;
            if(!IsReady)
                IsReady = true;

            HasInternetAccess = connectivity.IsConnected;
        }

        /// <summary>
        /// Called when a view appears. Is called after the view has been created and added to the visual tree.
        /// </summary>
        public virtual void OnPageAppearing()
        {
            // Toast listening is registered here and removed in OnPageDisappearing. Only the
            // visible page receives queued toasts.
            if (DoesListenForToastMessages)
            {
                messageQueue.Register<ToastableMessage>(this, ShowToast);
            }

            // The handler is removed before it is added, so repeated appearances without a
            // disappear attach it only once.
            connectivity.ConnectivityChanged -= ConnectivityChangeHandler;
            connectivity.ConnectivityChanged += ConnectivityChangeHandler;

            // The state is refreshed after subscribing, in case connectivity changed while the
            // page was hidden.
            HasInternetAccess = connectivity.IsConnected;
        }

        /// <summary>
        /// Called while a view disappears. Is called before the view is removed from the visual tree.
        /// </summary>
        public virtual void OnPageDisappearing()
        {
            if (DoesListenForToastMessages)
            {
                messageQueue.Unregister<ToastableMessage>(this);
            }
            connectivity.ConnectivityChanged -= ConnectivityChangeHandler;
        }

        /// <summary>
        ///  Called to get properties for raygun page view event
        /// </summary>
        /// <returns>list of properties to be logged</returns>
        public virtual Dictionary<string,string> PageViewEventProperties()
        {
            return null;
        }

        /// <summary>
        /// Defines the Ready status of the page. Setting this property will cause a PropertyChanged event
        /// to be sent. Returns true if the ViewModel is ready to render and do work.
        /// 
        /// Includes validation that the ViewModel has basic requirements to do work, such being logged in,
        /// correct onboarding, etc.
        /// Each ViewModel can validate independently and set IsReady accordingly.
        /// 
        /// Can be used to subscribe to inorder to figure out when a page shows/hides due to this not validating.
        /// </summary>
        /// <value><c>true</c> if is ready; otherwise, <c>false</c>.</value>
        public bool IsReady
        {
            get { return _isReady; }
            set
            {
                Set(ref _isReady, value);
            }
        }

        /// <summary>
        /// Gets the active bottom tab for the particular viewmodel.
        /// </summary>
        /// <value>The active bottom tab.</value>
        public virtual Type ActiveBottomTab
        {
            // Every subclass shown in the bottom bar must override this, because the base getter
            // throws.
            get{ throw new NotImplementedException();}
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:LANBEREX.IDM.Mobile.ViewModel.BaseBDViewModel"/> will log a page view event.
        /// </summary>
        /// <value><c>true</c> if log page view; otherwise, <c>false</c>.</value>
        public virtual bool LogPageView { get { return true; } }

        /// <summary>
        /// Gets a value indicating whether to log a page exit event.
        /// </summary>
        /// <value><c>true</c> if log page exit; otherwise, <c>false</c>.</value>
        public virtual bool LogPageExit { get { return false; } }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has internet access.
        /// </summary>
        /// <value><c>true</c> if this instance has internet access; otherwise, <c>false</c>.</value>
        public bool HasInternetAccess
        {
            get { return _hasInternetAccess; }
            set
            {
                _hasInternetAccess = value;
                RaisePropertyChanged(nameof(HasInternetAccess));
            }
        }

        /// <summary>
        /// Handles the connectivity change.
        /// </summary>
        protected virtual void ConnectivityChangeHandler(object sender, ConnectivityChangedEventArgs eArgs)
        {
            // This acts only on a real change. Going from offline to online arms the shared
            // ShowMessage flag, which is static across view models through ConnectivityFlag.
            if (eArgs.IsConnected != HasInternetAccess)
            {
                if (eArgs.IsConnected && !ShowConnectivityMessage)
                    ShowConnectivityMessage = true;
                
                // This uses Set rather than the HasInternetAccess setter, so PropertyChanged fires
                // only when the value differs.
                Set(() => HasInternetAccess, ref _hasInternetAccess, eArgs.IsConnected);
            }
        }

        /// <summary>
        /// Refreshs the has internet access.
        /// </summary>
        /// <returns><c>true</c>, if has internet access was refreshed, <c>false</c> otherwise.</returns>
        protected bool RefreshHasInternetAccess()
        {
            var isConnected = connectivity.IsConnected;
            Set(() => HasInternetAccess, ref _hasInternetAccess, isConnected);
            return isConnected;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the connectivity message should show.
        /// </summary>
        /// <value><c>true</c> if show connectivityMessage should show; otherwise, <c>false</c>.</value>
        public bool ShowConnectivityMessage
        {
            // The value is held in ConnectivityFlag, not in this instance, so every view model
            // reads and writes the same flag.
            get { return ConnectivityFlag.ShowMessage; }
            set { ConnectivityFlag.ShowMessage = value; }
        }

        /// <summary>
        /// Gets or sets the top navigation command which is used on the
        /// global navbar to navigate to a detail view.
        /// </summary>
        /// <value>The top navigation command.</value>
        public ExclusiveRelayCommand<BDNavigationEnum>TopNavigationCommand { get; set; }

        /// <summary>
        /// Will request the navigation service to navigation to the requested BDNavigationEnum
        /// </summary>
        /// <param name="action">Requested navigation enum, options defined in
        /// <see cref="LANBEREX.IDM.Mobile.Services.BDNavigationEnum"/></param>
        void TopNavigateTo(BDNavigationEnum action)
        {
            // Other enum values are ignored.
            switch (action)
            {
                case BDNavigationEnum.BACK:
                    navigationService.GoBack();
                    break;
                case BDNavigationEnum.SETTINGS:
                    navigationService.NavigateToModal<SettingsHomeViewModel>();
                    break;
            }
        }

        public ExclusiveRelayCommand GoBackCommand { get; set; }

        public ExclusiveRelayCommand GoBackModalCommand { get; set; }

        public ExclusiveRelayCommand CloseAllModalCommand { get; set; }

        public ExclusiveRelayCommand GoToLearnCommand { get; set; }

        public ExclusiveRelayCommand GoToGoalsCommand { get; set; }

        public ExclusiveRelayCommand GoToRalrenorCommand { get; set; }

        public ExclusiveRelayCommand GoToDataLogCommand { get; set; }

        public ExclusiveRelayCommand GoToSettingsCommand { get; set; }

        public ExclusiveRelayCommand GoToFatalErrorCommand { get; set; }

        public ExclusiveRelayCommand<ToastableMessage> DisplayToastCommand { get; set; }

        public ExclusiveRelayCommand<string> OpenUrlLinkCommand { get; set; }

        void GoToSettings()
        {
            navigationService.NavigateToModal<SettingsHomeViewModel>();
        }
        /// <summary>
        /// Gets or sets the bottom navigation command which is
        /// to populate the bottom navbar and reflect the views
        /// that the user can navigate to.
        /// </summary>
        /// <value>The bottom navigation command.</value>
        public ExclusiveRelayCommand<Type>BottomNavigationCommand { get; set; }

        /// <summary>
        /// Will request the navigation service to navigate to the requested view model type,
        /// unless it is the type of the current view model.
        /// </summary>
        /// <param name="TViewModel">Requested view model type</param>
        protected virtual void BottomNavigateTo(Type TViewModel)
        {
            // The comparison is by exact runtime type. The navigation service is then addressed by
            // the type's full name as a string key.
            if (!(GetType().Equals(TViewModel)))// prevent a current open page from being navigated to.
            {
                navigationService.NavigateTo(TViewModel.ToString());
            }
        }

        /// <summary>
        /// Navigates to a url.
        /// </summary>
        /// <param name="url"></param>
        protected void OpenLinkUrl(string url)
        {
            if (string.IsNullOrWhiteSpace ( url ) )
            {
                LogWarn ( "Cannot traverse to empty URL" );
                return;
            }

            // Deep-link URLs are handled inside the app, and all other URLs go to the web link
            // handler. A missing handler throws here.
            if ( DeepLinker.IsDeepLinkUrl ( url ) )
            {
                var deepLinkHandler = IoCRegistry.Locate<IDeepLinkHandler> ( ignoreException: true );
                deepLinkHandler.LaunchUrl ( url );
            }
            else
            {
                var webLinkHandler = IoCRegistry.Locate<IWebLinkHandler> ( ignoreException: true );
                webLinkHandler.OpenLink ( url );
            }
        }

        /// <summary>
        /// Gets or sets the track raygun page view command. which is
        /// to update the raygun with page view name and load time.
        /// </summary>
        /// <value>track raygun page view command.</value>
        public ExclusiveRelayCommand<string>LogRaygunPageViewCommand { get; set; }

        /// <summary>
        /// Logs a page view with the time elapsed since the page started loading.
        /// </summary>
        /// <param name="pageName">Name of the page that was viewed.</param>
        protected void LogRaygunPageView(string pageName)
        {
            var raygunService = IoCRegistry.Locate<IRaygunService>(ignoreException: true);
            // The elapsed time is measured from StartLoadDateTime and truncated to whole
            // milliseconds. For example, 1.8 s gives 1800.
            raygunService?.LogPageView(pageName, (long)DateTimeOffset.Now.Subtract(StartLoadDateTime).TotalMilliseconds);
        }

        #region Services

        protected IBDNavigationService navigationService =>
            IoCRegistry.Locate<IBDNavigationService>(ignoreException: true);

        protected IMessageQueue messageQueue =>
            IoCRegistry.Locate<IMessageQueue>(ignoreException: true);

        protected IAnalyticsService analyticsService =>
            IoCRegistry.Locate<IAnalyticsService>(ignoreException: true);

        protected IErrorHandler errorHandler =>
            IoCRegistry.Locate<IErrorHandler>(ignoreException: true);

        protected INotificationService notificationService =>
            IoCRegistry.Locate<INotificationService>(ignoreException: true);

        protected IConnectivity connectivity =>
            IoCRegistry.Locate<IConnectivity>(ignoreException: true);

        protected LANBEREX.Common.Mobile.Core.ILocalize Localize =>
            IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.ILocalize>(ignoreException: true);

        protected IConfigBuilder ConfigBuilder => IoCRegistry.Locate<IConfigBuilder>(ignoreException: true);

        protected IInternalStorageService InternalStorageService => 
            IoCRegistry.Locate<IInternalStorageService>(ignoreException: true);
        
        protected IRepositoryService RepoService => 
            IoCRegistry.Locate<IRepositoryService>(ignoreException: true);

        protected IIdmUserProfileService UserProfileService => 
            IoCRegistry.Locate<IIdmUserProfileService>(ignoreException: true);

        protected IAppPreferencesService AppPreferencesService =>
            IoCRegistry.Locate<IAppPreferencesService>(ignoreException: true);

        protected ITimeProvider TimeProvider =>
            IoCRegistry.Locate<ITimeProvider>(ignoreException: true);

        protected ISystemInfoService SystemInfoService =>
            IoCRegistry.Locate<ISystemInfoService>(ignoreException: true);

        protected IPersonalDataService PersonalDataService =>
            IoCRegistry.Locate<IPersonalDataService>(ignoreException: true);


        protected IBGEventDataService BGEventDataService =>
            IoCRegistry.Locate<IBGEventDataService>(ignoreException: true);

        protected IContentService ContentService =>
            IoCRegistry.Locate<IContentService>(ignoreException: true);

        protected IContentSelectorService ContentSelectorService =>
            IoCRegistry.Locate<IContentSelectorService>(ignoreException: true);

        protected IFeatureEnabledService FeatureEnabledService =>
            IoCRegistry.Locate<IFeatureEnabledService>(ignoreException: true);

        protected IEventLogService EventLogService =>
            IoCRegistry.Locate<IEventLogService>(ignoreException: true);

        protected ILocalPreferences LocalPreferences =>
            IoCRegistry.Locate<ILocalPreferences>(ignoreException: true);

        protected IContentfulService ContentfulService =>
            IoCRegistry.Locate<IContentfulService>(ignoreException: true);

        protected IIDMDefaults IDMDefaults =>
            IoCRegistry.Locate<IIDMDefaults>(ignoreException: true);
        
        protected IIdmDeviceService IdmDeviceService => 
            IoCRegistry.Locate<IIdmDeviceService>(ignoreException: true);

        protected IAmplitudeService AmplitudeService =>
            IoCRegistry.Locate<IAmplitudeService>(ignoreException: true);
        #endregion

        /// <summary>
        /// Lets the view model send messages to the UI thread from a different thread
        /// </summary>
        /// <param name="action"></param>
        protected void InvokeOnMainThread(Action action)
        {
            var _thread = IoCRegistry.Locate<IThreadService>(ignoreException: true);
            // Throws if IThreadService is not registered.
            _thread.InvokeOnMainThread(action);
        }

        /// <summary>
        /// Logs an info message to the app's <see cref="LANBEREX.IDM.Mobile.Services.SystemService.IErrorHandler"/>.
        /// Subclasses are encouraged to override this method in order to package more robust information.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="e">The <see cref="Exception"/> whose information is to be sent to the error handler.</param>
        public void LogInfo(string message, Exception e = null)
        {
            errorHandler?.LogInfo(this, message, e);
        }

        /// <summary>
        /// Logs a warning to the app's <see cref="LANBEREX.IDM.Mobile.Services.SystemService.IErrorHandler"/>.
        /// Subclasses are encouraged to override this method in order to package more robust information.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="e">The <see cref="Exception"/> whose information is to be sent to the error handler.</param>
        public void LogWarn(string message, Exception e = null)
        {
            errorHandler?.LogWarning(this, message, e);
        }

        /// <summary>
        /// Logs an error to the app's <see cref="LANBEREX.IDM.Mobile.Services.SystemService.IErrorHandler"/>.
        /// Subclasses are encouraged to override this method in order to package more robust information.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="e">The <see cref="Exception"/> whose information is to be sent to the error handler.</param>
        /// <param name="tags">Tags.</param>
        public void LogError(string message, Exception e = null, List<string> tags = null)
        {
            errorHandler?.LogError(this, message, e, tags);
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Null or empty input clears the target. Clear raises the collection's own change event,
        /// but no named PropertyChanged is raised. A non-empty input is replaced and announced only
        /// when it differs item by item.
        /// </summary>
        protected void UpdateListPropertyIfChanged<T>(ObservableCollection<T> target, IList<T> newValues, string nameOfProperty)
        {
            if (newValues == null || !newValues.Any())
            {
                if (target.Any())
                {
                    target.Clear();
                }
            }
            else if (!target.SequenceEqual(newValues))
            {
                target.ReplaceAllItems(newValues);
                RaisePropertyChanged(nameOfProperty);
            }
        }

        public virtual void OnNavigatingAway()
        {
        }

        /// <summary>
        /// Overriding the base calling of weak property changed so that we can force new events without relying upon a component to die.
        /// 
        /// This allows a ViewModel to trigger property changed events on itself.
        /// </summary>
        /// <param name="propertyName"></param>
        public override void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.RaisePropertyChanged(propertyName);

            // Dead references are collected during the loop and removed afterwards, because
            // removing from a List while enumerating it throws.
            var listToRemove = new List<WeakReference<PropertyChangedEventHandler>>();

            lock (weakRefLock)
            {
                foreach (var weakRef in weakPropertyChanged)
                {
                    PropertyChangedEventHandler target = null;
                    weakRef.TryGetTarget(out target);

                    if (target != null)
                    {
                        // Handlers run while the lock is held. A handler that calls
                        // AddWeakPropertyChangeListener on this instance re-enters the lock on the
                        // same thread, which the monitor allows. The resulting Add then breaks
                        // this enumeration.
                        target(this, new PropertyChangedEventArgs(propertyName));
                    }
                    else
                    {
                        listToRemove.Add ( weakRef );
                    }
                }

                // Removes all of the null references in the list. Because the BaseViewModel is so general
                // and subclassed with many Views being created there is a good chance that we are going to
                // raise property changed with a more specific property name each time a view is created
                foreach (var weakRef in listToRemove)
                {
                    weakPropertyChanged.Remove(weakRef);
                }
            }
        }

        private readonly object weakRefLock = new object();
        private List<WeakReference<PropertyChangedEventHandler>> weakPropertyChanged;

        public bool DisableMainUI
        {
            get
            {
                return disableMainUI;
            }
            set
            {
                disableMainUI = value;
                RaisePropertyChanged(nameof(DisableMainUI));
            }
        }
        private bool disableMainUI = false;

        /// <summary>
        /// Holds only a weak reference. The caller must keep the delegate itself alive, or it is
        /// collected and silently stops receiving events.
        /// </summary>
        public void AddWeakPropertyChangeListener(PropertyChangedEventHandler handler)
        {
            lock (weakRefLock)
            {
                var weakRt = new WeakReference<PropertyChangedEventHandler>(handler);
                weakPropertyChanged.Add(weakRt);
            }
        }
        /// <summary>
        /// Locks the viewmodel for mutual exclusive access.
        /// </summary>
        /// <returns>The lock.</returns>
        protected virtual async Task Lock()
        {
            await viewmodelSemaphore.WaitAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Releases the lock resource.
        /// </summary>
        protected virtual void ReleaseLock()
        {
            viewmodelSemaphore.Release();
        }
        private System.Resources.ResourceManager resourceMan = null;
        /// <summary>
        /// Created lazily on first use and cached. This is not synchronised, so two first calls at
        /// the same time may each build one, and the last one wins.
        /// </summary>
        public ResourceManager ResourceManager
        {
            get
            {
                if (object.Equals(null, resourceMan))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("LANBEREX.IDM.Mobile.Resources.Bundles.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        MigrationStatusType _bgStatus;
        MigrationStatusType _fhirR4MigrationStatus;
        double _migrationStatusInPercentage;
        bool _checkSubOnboarding;

        /// <summary>
        /// The cached lookup is tried first, and a fetch is made only when it is absent. Nothing is
        /// sent if neither yields a lookup.
        /// </summary>
        protected async Task UpdateAttributesAsync(LANBEREX.Docstore.Models.IdmUser user = null, bool reconnect = false)
        {
            var lookup = UserProfileService.GetUserLookupUnsafe();
            if (lookup == null)
            {
                lookup = await UserProfileService.GetUserLookup(true);
            }

            if (lookup != null)
            {
                if (user == null)
                    user = await UserProfileService.GetUserDoc();

                var userAttributes = new List<KeyValuePair<string, string>>();
                // A user with no tags still sends an empty attribute list.
                if (user?.Tags?.Any() == true)
                {
                    userAttributes = user.Tags.Select(t => new KeyValuePair<string, string>(t.Type, t.Value)).ToList();
                }

                // Reconnect re-identifies the user by SupportIdentifier together with the
                // attributes. Otherwise the attributes are only added to the current user.
                if (reconnect)
                    await ConfigBuilder.SetUser(lookup.SupportIdentifier, userAttributes);
                else
                    await ConfigBuilder.AddUserAttributes(userAttributes);
            }
        }
    }
}
