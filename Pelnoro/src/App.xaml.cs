/*
 * Starts the Xamarin.Forms application. The constructor loads the XAML resources, registers a
 * first set of services in the IoC container, and wraps a RootPage in a NavigationPage. It then
 * picks a font dictionary from the platform's medium label size and starts registering the
 * remaining services asynchronously without awaiting them. The navigation service is registered as
 * a factory that reads the static navPage, so it can only be resolved after the constructor has
 * set that field. Lifecycle callbacks and deep links go to services resolved from the container.
 * INITIALIZED, HAS_INIT_ERROR and AppInitStateChanged report when the background start-up has
 * finished.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Common.Mobile.Core.Services.Reporting;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Mobile.Services.Auth;
using LANBEREX.Common.Mobile.Services.Net;
using LANBEREX.Common.Mobile.Services.SystemService;
using LANBEREX.Common.Mobile.Services.System;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Analytics;
using LANBEREX.IDM.Mobile.Services.Auth;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Cognitive;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.Goals;
using LANBEREX.IDM.Mobile.Services.QrCode;
using LANBEREX.IDM.Mobile.Services.ThirdParties;
using LANBEREX.IDM.Mobile.Services.ThirdParties.Common;
using LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.BGRange;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using LANBEREX.IDM.Mobile.Services.Workflow;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using Pelnoro.Branding.Styles;
using Pelnoro.Components.Data.Model;
using Pelnoro.Pages;
using Pelnoro.Pages.Popup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using LANBEREX.IDM.Mobile.Services.Chat;
using Pelnoro.Services;
using LANBEREX.BLE.Mobile.Integration.Devices;
using LANBEREX.IDM.Mobile.ViewModel.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System.Collections.Generic;

namespace Pelnoro
{
    /// <summary>
    /// Instances come from Instance, which creates one lazily, or from InitWithNavTarget, which
    /// replaces it. The constructor is protected, so only those paths or subclasses can create one.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Loads the resources declared in the App's XAML into this instance. The constructor calls
        /// it first, so later steps such as SetFontStyles work on the loaded Resources.
        /// </summary>
        internal void InitializeComponent()
        {
            #region Resources
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(App));
            #endregion
        }

        /// <summary>
        /// Static so that the static NavigationFactory can build the navigation service from it. It
        /// stays null until the first App constructor runs, and each later constructor overwrites
        /// it.
        /// </summary>
        private static NavigationPage navPage;
        /// <summary>
        /// Key handed to AuthenticationService when the container builds IAuthenticationService.
        /// </summary>
        private const string AUTH_TOKEN_KEY = "BdAuthClient.Token";

        /// <summary>
        /// Set to true in the finally block of InitOtherServices once OnAppInit has either
        /// completed or thrown, so it stays false while background start-up is still running.
        /// </summary>
        public static bool INITIALIZED = false;

        /// <summary>
        /// Set to true only when OnAppInit throws. Nothing in this class resets it.
        /// </summary>
        public static bool HAS_INIT_ERROR = false;

        /// <summary>
        /// Backing field for Instance. InitWithNavTarget overwrites it with a new App.
        /// </summary>
        protected static App _instance;

        /// <summary>
        /// Raised at most once per instance, by InitOtherServices, after INITIALIZED has been set.
        /// </summary>
        public event EventHandler AppInitStateChanged;

        /// <summary>
        /// Guards InitOtherServices, so a second call on the same instance returns at once without
        /// registering anything again.
        /// </summary>
        private bool servicesRegistered = false;

        private static IRaygunService _RaygunService;

        /// <summary>
        /// Page type handed to RootPage at construction. Null selects RootPage's parameterless
        /// constructor.
        /// </summary>
        public Type InitalNavTarget { get; set; }

        private IAppStateManager _stateManager;

        public static App Instance
        {
            get
            {
                // The first read builds an App with no navigation target. Later reads return that
                // same object unless InitWithNavTarget has replaced it.
                return _instance ?? (_instance = new App());
            }
        }

        public static IRaygunService RaygunService
        {
            // Resolved from the container on first use and then cached. InitOtherServices calls it
            // through a null-conditional call, so a null result just skips the report.
            get => _RaygunService ?? (_RaygunService = IoCRegistry.Locate<IRaygunService>());
        }

        private IAppStateManager StateManager
        {
            get
            {
                // A successful lookup is cached. A failed lookup returns null and caches nothing,
                // so the next read tries the container again.
                try
                {
                    return _stateManager ?? (_stateManager = IoCRegistry.Locate<IAppStateManager>());
                }
                catch
                {
                    return null;
                }
            }
        }

        public static void InitWithNavTarget(Type type)
        {
            // Replaces any existing instance. The new constructor reruns critical registration and
            // reassigns navPage, so navPage then refers to this App's navigation page rather than
            // the earlier one.
            _instance = new App(type);
        }

        public RenderNode Scene { get; set; }

        /// <summary>
        /// The order of steps matters. Critical services must be registered before the message
        /// queue is located. navPage must be assigned before anything resolves
        /// IBDNavigationService, whose factory throws while navPage is null.
        /// </summary>
        protected App(Type initialNavTarget = null)
        {
            InitializeComponent();

            InitalNavTarget = initialNavTarget;

            // Init the most basic services needed to launch the application
            InitCriticalServices();

            // Handle disconnecting connectivity when app is unsubscribed
            IoCRegistry.Locate<IMessageQueue>().Register<UIStateMessage>(this, OnAppStateManagerConnectivityUnSubscribe);

            // Pass though target route to DI. If it is null, ignore it
            RootPage rootPage = InitalNavTarget == null ? new RootPage() : new RootPage(InitalNavTarget);

            // Set font styles
            SetFontStyles();

            // NavigationFactory reads this field, so IBDNavigationService can only be built from
            // here on.
            navPage = new NavigationPage(rootPage);
            MainPage = navPage;

            // The returned task is not awaited, so the constructor returns immediately. A fault is
            // rethrown on the main thread as task.Exception, an AggregateException that wraps the
            // original error.
            InitOtherServices().ContinueWith((task) =>
            {
                if (task?.Exception != null)
                {
                    Device.BeginInvokeOnMainThread(() => { throw task.Exception; });
                }

            }); // treated as "Fire and Forget" - if there's an exception the app will crash as normal
        }

        /// <summary>
        /// Removes whichever shared font dictionary is present. SetSmallFonts and SetLargeFonts
        /// call this before adding one, so at most one of FontsSmall or FontsLarge is merged at a
        /// time.
        /// </summary>
        private void ResetFonts()
        {
            // Remove existing fonts that are set in code.
            if (Resources.MergedDictionaries.Contains(FontsSmall.SharedInstance))
            {
                Resources.MergedDictionaries.Remove(FontsSmall.SharedInstance);
            }
            if (Resources.MergedDictionaries.Contains(FontsLarge.SharedInstance))
            {
                Resources.MergedDictionaries.Remove(FontsLarge.SharedInstance);
            }
        }

        private void SetSmallFonts()
        {
            ResetFonts();
            Resources.MergedDictionaries.Add(FontsSmall.SharedInstance);
        }

        private void SetLargeFonts()
        {
            ResetFonts();
            Resources.MergedDictionaries.Add(FontsLarge.SharedInstance);
        }

        private void SetFontStyles()
        {
            // The choice rests on the platform's medium Label size. When no branch matches,
            // neither dictionary is added and the current resources stay as they are.
            double size = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            if (Device.RuntimePlatform == Device.iOS)
            {
                var displayInfo = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo; // use resolution instead of os version for iPhone 13 mini
                // Compact iOS displays can only get the small set. For example, a 640 by 1136
                // display with size 16 picks small, while size 30 on that display picks nothing.
                if (displayInfo.Width <= 650 && displayInfo.Height <= 1150)
                {
                    if (size < 17)
                    {
                        SetSmallFonts();
                        return;
                    }
                }
                else
                {
                    // On larger iOS displays, sizes above 27 pick large and sizes below 17 pick
                    // small. Sizes from 17 to 27 inclusive leave the fonts unchanged.
                    if (size > 27)
                    {
                        SetLargeFonts();
                        return;
                    }
                    else if (size < 17)
                    {
                        SetSmallFonts();
                        return;
                    }
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                // The Android thresholds differ: above 25 picks large and 18 or less picks small.
                // So size 18 gets small fonts here but is left unchanged on a larger iOS display.
                if (size > 25)
                {
                    SetLargeFonts();
                    return;
                }
                else if (size <= 18)
                {
                    SetSmallFonts();
                    return;
                }
            }
        }

        private void OnAppStateManagerConnectivityUnSubscribe(UIStateMessage obj)
        {
            // Receives every UIStateMessage from the queue. Only messages flagged
            // IsConnectivityUnsubscribe end the state manager's connectivity subscription; the
            // others are ignored.
            if (obj.IsConnectivityUnsubscribe)
            {
                StateManager.UnSubscribeConectivityChange();
            }
        }

        /// <summary>
        /// The override must return void, so this is async void. Exceptions from OnAppStart are not
        /// caught in this method.
        /// </summary>
        protected override async void OnStart()
        {
            Logging.Info("[Application Life Cycle] -  OnStart");
            await StateManager.OnAppStart();
        }

        protected override async void OnSleep()
        {
            Logging.Info("[Application Life Cycle] -  OnSleep ");
            // As in OnStart, the sleep work is awaited without a local catch.
            await StateManager.OnAppSleep();
        }

        protected override async void OnResume()
        {
            // Resume failures are logged here, so they do not escape the async void handler.
            try
            {
                Logging.Info("[Application Life Cycle] -  OnResume ");
                await StateManager.OnAppResume();
            }
            catch (Exception ex)
            {
                Logging.Error("Exception occurred OnResume ", ex);
            }
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            // When ExternalDeepLinker.AddLink accepts the link, it is left with that linker. Only
            // when AddLink returns false does the link go straight to the resolved
            // IDeepLinkHandler. The base call runs in both cases.
            if (!ExternalDeepLinker.AddLink(uri))
            {
                IoCRegistry.Locate<IDeepLinkHandler>().OnAppLinkReceived(uri);
            }

            base.OnAppLinkRequestReceived(uri);
        }

        /// <summary>
        /// Static so it can run without an App instance, as InitCriticalServicesInBackground does.
        /// It points CommonServiceLocator at the default SimpleIoc container, then registers the
        /// services needed before the rest of start-up. These include IMessageQueue and
        /// IAppStateManager, which the constructor and lifecycle handlers resolve.
        /// </summary>
        internal static void InitCriticalServices()
        {
            // Setup IoC
            SimpleIoc ioc = SimpleIoc.Default;
            SimpleIocLocatorProvider serviceLocatorProvider = new SimpleIocLocatorProvider(ioc);
            // From here on, every ServiceLocator lookup goes to SimpleIoc.Default. Repeated calls,
            // such as from a second constructor, point it at the same container again.
            ServiceLocator.SetLocatorProvider(() => serviceLocatorProvider);

            // Register these services so that they are available before the rest of the startup sequence
            IoCRegistry.Register<IRegionInformationService, RegionInformationService>();
            IoCRegistry.Register<IConnectivity, ConnectivityService>();
            IoCRegistry.Register<IConfigBuilder, ConfigBuilder>();
            IoCRegistry.Register<IMessageQueue, MessageQueue>();
            // Registered as a factory rather than a type because the navigation service needs
            // navPage, which the constructor only creates after this method returns.
            IoCRegistry.Register<IBDNavigationService>(NavigationFactory);
            IoCRegistry.Register<IRepositoryService, RepositoryService>();
            IoCRegistry.Register<IDocstoreManager, DocstoreManager>();
            IoCRegistry.Register<IAppPreferencesService, AppPreferencesService>();
            IoCRegistry.Register<LANBEREX.Common.Mobile.Core.Services.Alerts.INotificationService, LANBEREX.Common.Mobile.Core.Services.Alerts.NotificationService>();
            IoCRegistry.Register<IIdmUserProfileService, IdmUserProfileService>();
            IoCRegistry.Register<IIdmDeviceService, IdmDeviceService>();
            IoCRegistry.Register<IBdAuthClient, BdAuthClient>();
            IoCRegistry.Register<ITimeProvider, LANBEREX.IDM.Mobile.Services.SystemService.TimeProvider>();
            IoCRegistry.Register<IAnalyticsService, LANBEREX.IDM.Mobile.Services.Analytics.AnalyticsService>();
            IoCRegistry.Register<ISettingService, SettingService>();
            IoCRegistry.Register<IContentService, ContentService>();
            IoCRegistry.Register<IPersonalDataService, PersonalDataService>();
            IoCRegistry.Register<IBGEventDataService, BGEventDataService>();
            IoCRegistry.Register<IFhirR4MigrationService, FhirR4MigrationService>();
            IoCRegistry.Register<IAuthService, AuthService>();
            IoCRegistry.Register<IDeepLinkHandler, DeepLinkHandler>();
            IoCRegistry.Register<IWebLinkHandler, WebLinkHandler>();
            IoCRegistry.Register<IAppStateManager, AppStateManager>();
            IoCRegistry.Register<IMD5Service, MD5Service>();
            IoCRegistry.Register<IUserDefaults, UserDefaults>();
            IoCRegistry.Register<IAmplitudeService, AmplitudeService>();
            IoCRegistry.Register<IMasterContentIdLookupService, MasterContentIdLookupService>();
            IoCRegistry.Register<IContentTypeMapper, ContentTypeMapper>();
            IoCRegistry.Register<IContentSelectorService, ContentSelectorService>();
            IoCRegistry.Register<IShareService, ShareService>();
            IoCRegistry.Register<IRemindersManager, RemindersManager>();
            IoCRegistry.Register<IFeatureEnabledService, FeatureEnabledService>();
            IoCRegistry.Register<IProgramService, ProgramService>();
            IoCRegistry.Register<IFontService, FontService>();
            IoCRegistry.Register<IIDMDefaults, IDMDefaults>();
            
            // Auth
            IoCRegistry.Register<LANBEREX.Common.Mobile.Core.Services.Auth.IAuthenticationService>(() => new AuthenticationService(AUTH_TOKEN_KEY));
        }

        /// <summary>
        /// Registers the services the first screen does not need, then awaits the state manager's
        /// app-init work. Whatever OnAppInit does, INITIALIZED ends true. HAS_INIT_ERROR is set
        /// only if it threw, and that exception goes to the reporting service rather than being
        /// rethrown. The constructor's continuation therefore sees a fault only when registration
        /// or an event handler throws.
        /// </summary>
        internal async Task InitOtherServices()
        {
            if (servicesRegistered)
            {
                return;
            }

            // Set before any registration, so a call that arrives while the work below is still
            // being awaited also returns early.
            servicesRegistered = true;

            IoCRegistry.Register<IWorkflowPreprocessorService, WorkflowPreprocessorService>();
            IoCRegistry.Register<IDoseLoggingService, DoseLoggingService>();
            IoCRegistry.Register<IChatService, ChatService>();
            IoCRegistry.Register<IPDFService, PDFService>();
            IoCRegistry.Register<ICSVService, CSVService>();
            IoCRegistry.Register<IExtensionProcessorFactory, ExtensionProcessorFactory>();
            IoCRegistry.Register<IExtensionProcessingService, ExtensionProcessingService>();
            IoCRegistry.Register<IDevicesAndAppsService, DevicesAndAppsService>();
            IoCRegistry.Register<ICaldaraService, CaldaraService>();
            IoCRegistry.Register<IDeviceManager, DeviceManager>();
            IoCRegistry.Register<ICognitiveService, CognitiveService>();
            IoCRegistry.Register<IGoalsService, GoalsService>();
            IoCRegistry.Register<IQRCodeHandler, QRCodeHandlerService>();
            IoCRegistry.Register<IHealthMonitorService, HealthMonitorService>();
            IoCRegistry.Register<IGoogleFitService, GoogleFitService>();
            IoCRegistry.Register<IContentfulService, ContentfulService>();
            IoCRegistry.Register<IHealthKitService, HealthKitService>();
            IoCRegistry.Register<IStepsDataService, StepsDataService>();
            IoCRegistry.Register<IActivityService, ActivityService>();
            IoCRegistry.Register<IBGDataService, BGDataService>();

            try
            {
                // A null StateManager makes this throw, which the catch handles like any other
                // init failure.
                await StateManager.OnAppInit();
            }
            catch (Exception ex)
            {
                RaygunService?.SendInBackground(ex);
                HAS_INIT_ERROR = true;
            }
            finally
            {
                INITIALIZED = true;
            }

            // Subscribers are notified after INITIALIZED is set, so a handler that reads it sees
            // true. A subscriber added after this point misses the event and can only learn the
            // outcome from INITIALIZED and HAS_INIT_ERROR.
            if (AppInitStateChanged != null)
            {
                AppInitStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the navigation service from navPage and maps each view model type to the page
        /// type that displays it. Navigating to a view model then shows its registered page. Throws
        /// InvalidOperationException until an App constructor has set navPage.
        /// </summary>
        private static IBDNavigationService NavigationFactory()
        {
            if (navPage == null)
            {
                throw new InvalidOperationException($"{nameof(BDNavigationService)} cannot be initialized with a null navigation page");
            }

            BDNavigationService navService = null;
            if (navService == null)
            {
                // The service wraps the static navPage, so navigation happens on the page stack of
                // the App whose constructor ran last.
                navService = new BDNavigationService(navPage);

                // Register root pages
                navService.RegisterPage<RootPageViewModel, RootPage>();
                navService.RegisterPage<FatalErrorViewModel, FatalErrorPage>();

                // Startup flow pages
                navService.RegisterPage<WelcomePageViewModel, WelcomePage>();
                navService.RegisterPage<LegalPageViewModel, LegalPage>();
                navService.RegisterPage<LandingNoInternetViewModel, LandingNoInternet>();
                navService.RegisterPage<OnboardingPageViewModel, OnboardingPage>();

                // Settings
                navService.RegisterPage<SettingsHomeViewModel, SettingsHomePage>();
                navService.RegisterPage<SettingsHtmlContentViewModel, SettingsHtmlContentPage>();
                navService.RegisterPage<DebugLocateDocumentViewModel, Pelnoro.Pages.DebugLocateDocument>();
                navService.RegisterPage<DebugListFilesViewModel, Pelnoro.Pages.DebugListFiles>();

                // Dashboard
                navService.RegisterPage<DashboardHomeViewModel, DashboardHome>();
                navService.RegisterPage<DataVisualizationViewModel, DataVisualizationPage>();

                // Learn
                navService.RegisterPage<LearnHomeViewModel, LearnHome>();
                navService.RegisterPage<ArticleDetailsViewModel, LearnArticleDetails>();
                navService.RegisterPage<CurriculumDetailsViewModel, LearnCurriculumDetails>();

                // Goals
                navService.RegisterPage<GoalsHomeViewModel, GoalsHome>();
                navService.RegisterPage<GoalStatusViewModel, GoalStatusPage>();

                // Bight
                navService.RegisterPage<RalrenorHomeViewModel, RalrenorHome>();
                navService.RegisterPage<QnADiabetesCategoriesViewModel, QnADiabetesCategoriesPage>();
                navService.RegisterPage<QnADiabetesListViewModel, QnADiabetesListPage>();
                navService.RegisterPage<RecipeCategoriesViewModel, RecipesCategoryPage>();
                navService.RegisterPage<RalrenorChatViewModel, RalrenorChat>();
                navService.RegisterPage<WorkflowPageViewModel, WorkflowPage>();
                navService.RegisterPage<ProgramHomepageViewModel, ProgramHomepage>();
                navService.RegisterPage<ProgramTopicHomepageViewModel, ProgramTopicHomepage>();

                // Device
                navService.RegisterPage<DeviceViewModel, DevicePage>();
                navService.RegisterPage<DeviceCategoryViewModel, DeviceCategoryPage>();
                navService.RegisterPage<ConnectBGDeviceViewModel, ConnectBGDevicePage>();

                // Menu
                navService.RegisterPage<NotificationsRemindersViewModel, NotificationsRemindersPage>();
                navService.RegisterPage<ProfileInfoViewModel, ProfileInfoPage>();
                navService.RegisterPage<DebugOverrideCpoViewModel, Pelnoro.Pages.DebugOverrideCPOPage>();
                navService.RegisterPage<NewRemindersViewModel, NewRemindersPage>();
                navService.RegisterPage<SavedContentViewModel, SavedContentPage>();
                navService.RegisterPage<SavedContentDetailViewModel, SavedContentDetailPage>();
                navService.RegisterPage<DataReportListViewModel, DataReportListPage>();
                navService.RegisterPage<DataReportViewModel, DataReportPage>();

                // Log Data
                navService.RegisterPage<LogDataViewModel, LogDataPopup>();
                navService.RegisterPage<VoiceLogDataViewModel, VoiceLogDataPopup>();

                // Maintenance
                navService.RegisterPage<MaintenanceViewModel, MaintenancePage>();
                navService.RegisterPage<EditLogViewModel, EditLogPage>();
                navService.RegisterPage<FoodSwapPageViewModel, FoodSwapPage>();
                navService.RegisterPage<FoodSwapDetailViewModel, FoodSwapDetail>();

                // Goals
                navService.RegisterPage<GoalsAssessmentViewModel, GoalsAssessmentPage>();
                navService.RegisterPage<GoalInfoViewModel, GoalInfoPopup>();
                navService.RegisterPage<PdrPopupViewModel, PdrPopup>();
                navService.RegisterPage<PdrFormatViewModel, PdrFormat>();
                navService.RegisterPage<GoalHistoryViewModel, GoalHistoryPage>();
                navService.RegisterPage<UpcScannerViewModel, UpcScannerPage>();
                navService.RegisterPage<GoalCompletionViewModel, GoalCompletionPage>();

                // Popup
                navService.RegisterPage<ListModalViewModel, Pelnoro.Pages.Popup.ListModalPage>();
                navService.RegisterPage<BDMessageAlertModalViewModel, Pelnoro.Pages.Popup.BDMessageAlertModalPage>();
                navService.RegisterPage<BTDisabledModalViewModel, Pelnoro.Pages.Popup.BTDisabledPopupPage>();
                navService.RegisterPage<GoalCompletionViewModel, GoalCompletionPage>();
                navService.RegisterPage<SiteRotationViewModel, SiteRotationPopup>();
                navService.RegisterPage<PopupTextScrollViewModel, PopupTextScrollingPage>();

                // BG Range
                navService.RegisterPage<BGRangeUpdatePageViewModel, BGRangeUpdatePage>();

                // Onboarding
                navService.RegisterPage<RegionSelectionViewModel, RegionSelectionPage>();

                // Auth
                navService.RegisterPage<AuthViewModel, AuthPage>();

                // Content
                navService.RegisterPage<ContentLibraryCategoryViewModel, ContentLibraryCategoryPage>();
                navService.RegisterPage<ContentListViewModel, ContentListPage>();
                navService.RegisterPage<RecipeListViewModel, RecipeListPage>();

                // App Manual
                navService.RegisterPage<OnboardingPopupViewModel, OnboardingPopupPage>();
            }

            // Each call of this factory creates and fills a new service. Whether that instance is
            // shared depends on how IoCRegistry uses the factory.
            return navService;
        }

        /// <summary>
        /// Runs the same registration as InitCriticalServices on the calling thread. Resolving
        /// IBDNavigationService afterwards still throws until an App has been constructed.
        /// </summary>
        public static void InitCriticalServicesInBackground()
        {
            InitCriticalServices();
        }
    }
}
