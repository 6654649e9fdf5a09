/*
 * Drives the home dashboard by loading the latest blood-glucose reading, insulin dose and step
 * count into display strings and visibility flags for the page to bind to, then recomputing the
 * overall data-available state after each load. Each page appearance registers for connectivity
 * messages, creates or resumes repository change listeners, shows legal-update alerts and starts
 * the FHIR R4 and legacy glucose migration checks. Disappearing pauses those listeners and drops
 * the connectivity subscription. The three loads run in parallel on the thread pool, and per-type
 * loading flags drop overlapping refreshes. Migration progress travels on the message queue as
 * MigrationMessage, which this class both sends and receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Serialization;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Model.Settings;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using LANBEREX.IDM.Mobile.ViewModel.Engagement;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    #region Class DashboardHomeViewModel

    /// <summary>
    /// Members such as BGStatus, MigrationStatusInPercentage, LastSevenDaysInsulinData,
    /// IsSiteRotationAvailable and navigationService are not declared here and come from the base
    /// class chain. This class fills the dashboard tiles and handles the dashboard's navigation
    /// commands.
    /// </summary>
    public class DashboardHomeViewModel : SiteRotationViewModel
    {
        /// <summary>
        /// Placeholder for a tile that has no data. GotoDataVisualization compares tile values with
        /// it, so tapping a tile that shows it does nothing. The graph-flag setters write the same
        /// literal "-".
        /// </summary>
        private const string NodataAvailableValue = "-";
        private List<Starter> _promo;
        private bool _isPromoVisible;
        private bool _isInsightVisible;
        /// <summary>
        /// Holds the most recent dose of the last seven days when site rotation is available; its
        /// setter derives the injection-site fields from it.
        /// </summary>
        private IDoseEvent _recentInsulinData;
        private bool _isInjectionTakenRecently;
        private bool _isInjectionDetailsVisible;
        /// <summary>
        /// IsRelavantDataAvailable sets this flag and _isDataAvailable from the same expression, so
        /// the two match after that method runs.
        /// </summary>
        private bool _isAnyRelavantDataAvailable;
        private bool _isDataAvailable;
       
        private bool _canShowPDRReport;       
        private bool _canShowBGGraph;
        private bool _canShowInsulinGraph;
        private bool _canShowStepsGraph;
        private string bgUnit;
        private string _bgValue;
        private string _bGRecentLogTime;
        private string _insulinRecentLogTime;
        private string _activityRecentLogTime;
        private string _latestInsulinDose;
        private string _stepCount;
        private string _greetingFooter;
        private string _greetingPillText;
        private bool _isGreetingFooterVisible;
        private string _greetingText;
        private string _dataVisualizationEmptyStateTitle;
        private string _dataVisPdrText1;
        private string _dataVisPdrText2;
        private string _dashboardWithDataText;
        private string _dataVisualizationNoDataPt2;
        private string _dataVisEmptyButtonText;
        private string _dataVisualizationConnectBtn;
        private string _termsAlertBody;
        private string _privacyAlertBody;
        private string _legalHeader;
        private string _termsHeader;
        private string _privacyNoticeHeader;
        private string _viewUpdatedDocument;
        private string _viewUpdatedTerms;
        private string _viewUpdatedPrivacy;
        private string _dataVisPdrButtonText;
        private bool _isInjectionShortcutVisible;
        /// <summary>
        /// Stays false from the start of PageAppearingConfiguration until all three parallel loads
        /// end. The change-listener callbacks do nothing while it is false, so repository changes
        /// made during the initial load start no duplicate refreshes.
        /// </summary>
        private bool _isDataLoadingCompleted;
        private IList<DailyInsulinLoggingSummary> _insulinHistory = new List<DailyInsulinLoggingSummary>();
        private List<IdmMedication> _medications = new List<IdmMedication>();
        /// <summary>
        /// Supplies the glucose readings, the legacy-document checks and the migration progress
        /// that every glucose MigrationMessage here reports.
        /// </summary>
        private IBGEventDataService _bgEventDataService;
        /// <summary>
        /// Subscription tokens are created or resumed on appearing and paused on disappearing and
        /// during migrations. Cleanup removes them and sets them to null, so that the next
        /// SetupChangeListeners creates new subscriptions.
        /// </summary>
        private RepoChangeListenerToken _glucoseChangeListener;
        private RepoChangeListenerToken _insulinChangeListener;
        private RepoChangeListenerToken _stepCountChangeListener;
        private RepoChangeListenerToken _referenceLookupChangeListener;
        /// <summary>
        /// Blocks repeated navigation to the data page after a tap has started one; only
        /// PageAppearingConfiguration clears it, so taps work again once the dashboard reappears.
        /// </summary>
        private bool _isNavigatingToDataPage;

        public DashboardHomeViewModel(IBGEventDataService bGEventDataService)
        {
            _bgEventDataService = bGEventDataService;
            CheckSubOnBoarding = true;
            InsightViewModel = IoCRegistry.Locate<InsightViewModel>(true, true);
            GotoDataVisualizationCommand =  new ExclusiveRelayCommand<LogDataType>(GotoDataVisualization);
            GoToDeviceAndAppsCommand = new ExclusiveRelayCommand(GoToDeviceAndApps);
            GoToPdrCommand = new ExclusiveRelayCommand(GoToPdr);
            GoToSiteRotationCommand = new ExclusiveRelayCommand(GoToSiteRotation);
            // UpdateLastBGLogAsync reads this command's CanExecute to decide whether to start the
            // legacy cleanup or only report on one.
            _initiateBGCleanupCommand = new ExclusiveAsyncCommand((t) => InitiateCleanupAsync());
            // The migration and sync subscriptions are made once, at construction, unlike the
            // connectivity subscription, which follows page appearance and disappearance.
            IoCRegistry.Locate<IMessageQueue>().Register<MigrationMessage>(this, UpdateFhirMigrationProgress);
            IoCRegistry.Locate<IMessageQueue>().Register<SyncMessage>(this, InitiateFhirMigration);
            // Setting the three flags to false runs their setters, which seed every tile with the
            // "-" placeholder and the no-data log text before any load finishes.
            CanShowBGGraph = false;
            CanShowInsulinGraph = false;
            CanShowStepsGraph = false;
        }

        public override Type ActiveBottomTab => typeof(DashboardHomeViewModel);



        /// <summary>
        /// The plain setter raises no change notification; CheckPromoStarter assigns through Set so
        /// that bindings refresh.
        /// </summary>
        public List<Starter> Promo
        {
            get { return _promo; }
            set { _promo = value; }
        }

        public bool IsPromoVisible
        {
            get => _isPromoVisible;
            set
            {
                _isPromoVisible = value;
                RaisePropertyChanged(nameof(IsPromoVisible));
            }
        }

        public bool IsInsightVisible
        {
            get => _isInsightVisible;
            set
            {
                _isInsightVisible = value;
                RaisePropertyChanged(nameof(IsInsightVisible));
            }
        }

       

        public IList<DailyInsulinLoggingSummary> InsulinHistory
        {
            get => _insulinHistory;
            // A null assignment becomes an empty list, so readers of InsulinHistory need no null
            // check.
            set => _insulinHistory = value ?? new List<DailyInsulinLoggingSummary>();
        }

        public IDoseEvent RecentInsulinData
        {
            get { return _recentInsulinData; }
            set
            {
                _recentInsulinData = value;
                // A non-null dose shows the injection details and its site.
                // IsInjectionTakenRecently is true only when the site's string differs from
                // Unspecified, so a dose logged without a site still shows details but leaves that
                // flag false.
                if (_recentInsulinData != null)
                {
                    IsInjectionDetailsVisible = true;
                    LatestInjectionSite = _recentInsulinData.Site.ToString();
                    IsInjectionTakenRecently = LatestInjectionSite != LANBEREX.Docstore.Models.InjectionSite.InjectionSites.Unspecified.ToString();
                }
                else
                {
                    IsInjectionTakenRecently = IsInjectionDetailsVisible = false;
                    LatestInjectionSite = string.Empty;
                }
                RaisePropertyChanged(nameof(RecentInsulinData));
            }
        }

        public List<IdmMedication> Medications
        {
            get { return _medications; }
            set
            {
                // A null assignment becomes an empty list; GetMedications also passes an empty
                // list when the service returns none.
                if (value == null)
                    _medications = new List<IdmMedication>();
                else
                    _medications = value;
            }
        }

        public bool IsInjectionTakenRecently
        {
            get => _isInjectionTakenRecently;
            set
            {
                // Notifies only on an actual change, unlike most setters here, which notify on
                // every assignment.
                if (_isInjectionTakenRecently != value)
                {
                    _isInjectionTakenRecently = value;
                    RaisePropertyChanged(nameof(IsInjectionTakenRecently));
                }
            }
        }

        public bool IsInjectionDetailsVisible
        {
            get => _isInjectionDetailsVisible;
            set
            {
                if (_isInjectionDetailsVisible != value)
                {
                    _isInjectionDetailsVisible = value;
                    RaisePropertyChanged(nameof(IsInjectionDetailsVisible));
                }
            }
        }

        public bool IsAnyRelavantDataAvailable
        {
            get => _isAnyRelavantDataAvailable;
            set
            {
                if (_isAnyRelavantDataAvailable != value)
                {
                    _isAnyRelavantDataAvailable = value;
                    RaisePropertyChanged(nameof(IsAnyRelavantDataAvailable));
                }
            }
        }

        public bool IsDataAvailable
        {
            get => _isDataAvailable;
            set
            {
                _isDataAvailable = value;
                RaisePropertyChanged(nameof(IsDataAvailable));
            }
        }

        public bool CanShowPDRReport
        {
            get => _canShowPDRReport;
            set
            {
                _canShowPDRReport = value;
                RaisePropertyChanged(nameof(CanShowPDRReport));
            }
        }

        public bool CanShowBGGraph
        {
            get => _canShowBGGraph;
            set
            {
                _canShowBGGraph = value;
                RaisePropertyChanged(nameof(CanShowBGGraph));
                // Clearing the flag also resets the tile to the "-" placeholder and the no-data
                // text, so a hidden tile shows no stale reading. Setting it true leaves the values
                // alone, which is why UpdateLastBGLogAsync writes BGValue before setting this
                // flag.
                if(!CanShowBGGraph)
                {
                    BGValue = "-";
                    BGRecentLogTime = AppResources.DataVisBgLastLoggedNoData;
                }
            }
        }

        public bool CanShowInsulinGraph
        {
            get => _canShowInsulinGraph;
            set
            {
                _canShowInsulinGraph = value;
                RaisePropertyChanged(nameof(CanShowInsulinGraph));
                // As with the glucose flag, false resets the dose and the time to placeholders;
                // GetLatestInsulinDataAsync writes the dose before setting this flag true.
                if (!CanShowInsulinGraph)
                {
                    LatestInsulinDose = "-";
                    InsulinRecentLogTime = AppResources.DataVisBgLastLoggedNoData;
                }
            }
        }

        public bool CanShowStepsGraph
        {
            get => _canShowStepsGraph;
            set
            {
                _canShowStepsGraph = value;
                RaisePropertyChanged(nameof(CanShowStepsGraph));
                // False resets the step count to "-" and the time to the no-data text;
                // GetLatestStepsDataAsync writes them after setting this flag true.
                if (!CanShowStepsGraph)
                {
                    StepCount = "-";
                    ActivityRecentLogTime = AppResources.DataVisBgLastLoggedNoData;
                }
            }
        }

        public string BGUnit
        {
            get => bgUnit;
            set 
            {
                bgUnit = value; 
                RaisePropertyChanged(nameof(BGUnit));
            }
        }
        

        public string BGValue
        {
            get => _bgValue;
            set
            {
                _bgValue = value;
                RaisePropertyChanged(nameof(BGValue));
            }
        }

        public string BGRecentLogTime
        {
            get => _bGRecentLogTime;
            set
            {
                _bGRecentLogTime = value;
                RaisePropertyChanged(nameof(BGRecentLogTime));
            }
        }

        public string InsulinRecentLogTime
        {
            get => _insulinRecentLogTime;
            set
            {
                _insulinRecentLogTime = value;
                RaisePropertyChanged(nameof(InsulinRecentLogTime));
            }
        }

        public string ActivityRecentLogTime
        {
            get => _activityRecentLogTime;
            set
            {
                _activityRecentLogTime = value;
                RaisePropertyChanged(nameof(ActivityRecentLogTime));
            }
        }



        public string LatestInsulinDose
        {
            get => _latestInsulinDose;
            set
            {
                _latestInsulinDose = value;
                RaisePropertyChanged(nameof(LatestInsulinDose));
            }
        }


        public string StepCount
        {
            get => _stepCount;
            set
            {
                _stepCount = value;
                RaisePropertyChanged(nameof(StepCount));
            }
        }

      

        public string GreetingFooter
        {
            get => _greetingFooter;
            set
            {
                _greetingFooter = value;
                RaisePropertyChanged(nameof(GreetingFooter));
            }
        }

        public string GreetingPillText
        {
            get => _greetingPillText;
            set
            {
                _greetingPillText = value;
                RaisePropertyChanged(nameof(GreetingPillText));
            }
        }

        public bool IsGreetingFooterVisible
        {
            get => _isGreetingFooterVisible;
            set
            {
                _isGreetingFooterVisible = value;
                RaisePropertyChanged(nameof(IsGreetingFooterVisible));
            }
        }

        public string GreetingText
        {
            get => _greetingText;
            set
            {
                _greetingText = value;
                RaisePropertyChanged(nameof(GreetingText));
            }
        }

        public string DataVisualizationEmptyStateTitle
        {
            get => _dataVisualizationEmptyStateTitle;
            set
            {
                _dataVisualizationEmptyStateTitle = value;
                RaisePropertyChanged(nameof(DataVisualizationEmptyStateTitle));
            }
        }

        public string DataVisPdrText1
        {
            get => _dataVisPdrText1;
            set 
            { 
                _dataVisPdrText1 = value;
                RaisePropertyChanged(nameof(DataVisPdrText1));
            }
        }

        public string DataVisPdrText2
        {
            get => _dataVisPdrText2;
            set 
            { 
                _dataVisPdrText2 = value;
                RaisePropertyChanged(nameof(DataVisPdrText2));
            }
        }

        public string DashboardWithDataText
        {
            get => _dashboardWithDataText;
            set 
            { 
                _dashboardWithDataText = value;
                RaisePropertyChanged(nameof(DashboardWithDataText));
            }
        }

        public string DataVisualizationNoDataPt2
        {
            get => _dataVisualizationNoDataPt2;
            set 
            { 
                _dataVisualizationNoDataPt2 = value;
                RaisePropertyChanged(nameof(DataVisualizationNoDataPt2));
            }
        }

        public string DataVisEmptyButtonText
        {
            get => _dataVisEmptyButtonText;
            set 
            { 
                _dataVisEmptyButtonText = value;
                RaisePropertyChanged(nameof(DataVisEmptyButtonText));
            }
        }

        public string DataVisualizationConnectBtn
        {
            get => _dataVisualizationConnectBtn;
            set 
            { 
                _dataVisualizationConnectBtn = value;
                RaisePropertyChanged(nameof(DataVisualizationConnectBtn));
            }
        }

        public string TermsAlertBody
        {
            get => _termsAlertBody;
            set
            {
                _termsAlertBody = value;
                RaisePropertyChanged(nameof(TermsAlertBody));
            }
        }

        public string PrivacyAlertBody
        {
            get => _privacyAlertBody;
            set
            {
                _privacyAlertBody = value;
                RaisePropertyChanged(nameof(PrivacyAlertBody));
            }
        }

        public string LegalHeader
        {
            get => _legalHeader;
            set
            {
                _legalHeader = value;
                RaisePropertyChanged(nameof(LegalHeader));
            }
        }

        public string TermsHeader
        {
            get => _termsHeader;
            set
            {
                _termsHeader = value;
                RaisePropertyChanged(nameof(TermsHeader));
            }
        }

        public string PrivacyNoticeHeader
        {
            get => _privacyNoticeHeader;
            set
            {
                _privacyNoticeHeader = value;
                RaisePropertyChanged(nameof(PrivacyNoticeHeader));
            }
        }

        public string ViewUpdatedDocument
        {
            get => _viewUpdatedDocument;
            set
            {
                _viewUpdatedDocument = value;
                RaisePropertyChanged(nameof(ViewUpdatedDocument));
            }
        }

        public string ViewUpdatedTerms
        {
            get => _viewUpdatedTerms;
            set
            {
                _viewUpdatedTerms = value;
                RaisePropertyChanged(nameof(ViewUpdatedTerms));
            }
        }

        public string ViewUpdatedPrivacy
        {
            get => _viewUpdatedPrivacy;
            set
            {
                _viewUpdatedPrivacy = value;
                RaisePropertyChanged(nameof(ViewUpdatedPrivacy));
            }
        }

        public string DataVisPdrButtonText
        {
            get => _dataVisPdrButtonText;
            set
            {
                _dataVisPdrButtonText = value;
                RaisePropertyChanged(nameof(DataVisPdrButtonText));
            }
        }

        public bool IsInjectionShortcutVisible
        {
            get => _isInjectionShortcutVisible;
            set
            {
                _isInjectionShortcutVisible = value;
                RaisePropertyChanged(nameof(IsInjectionShortcutVisible));
            }
        }

        public bool IsDataLoadingCompleted
        {
            get => _isDataLoadingCompleted;
            set
            {
                _isDataLoadingCompleted = value;
                RaisePropertyChanged(nameof(IsDataLoadingCompleted));
            }
        }

        /// <summary>
        /// Each of these service properties resolves from IoCRegistry on every access instead of
        /// caching an instance.
        /// </summary>
        private IDoseLoggingService doseLoggingService => IoCRegistry.Locate<IDoseLoggingService>();
        private IPersonalDataService personalDataService => IoCRegistry.Locate<IPersonalDataService>();
        private IAppPreferencesService appPreferencesService => IoCRegistry.Locate<IAppPreferencesService>();
        private IGoogleFitService googleFitService => IoCRegistry.Locate<IGoogleFitService>();
        private IHealthMonitorService healthMonitorService => IoCRegistry.Locate<IHealthMonitorService>();
        private IRemindersManager remindersManager => IoCRegistry.Locate<IRemindersManager>();
        private IFhirR4MigrationService fhirR4MigrationService => IoCRegistry.Locate<IFhirR4MigrationService>();
        /// <summary>
        /// FhirR4Migration sets this to true when it starts the R4 migration.
        /// </summary>
        public bool IsFhirMigrationInProgress { get; set; } = false;

        public InsightViewModel InsightViewModel { get; set; }

        public ExclusiveRelayCommand<LogDataType> GotoDataVisualizationCommand { get; private set; }

        public ExclusiveRelayCommand GoToDeviceAndAppsCommand { get; private set; }

        public ExclusiveRelayCommand GoToPdrCommand { get; private set; }

        public ExclusiveRelayCommand GoToSiteRotationCommand { get; set; }

        public ExclusiveAsyncCommand _initiateBGCleanupCommand { get; set; }

        /// <summary>
        /// Per-type re-entrancy flags: each loader returns at once while its own flag is set, so a
        /// call that overlaps a running load is dropped rather than queued.
        /// </summary>
        public bool IsBgDataLoading { get; set; }

        public bool IsInsulinDataLoading { get; set; }

        public bool IsStepsDataLoading { get; set; }

        /// <summary>
        /// With exactly one preferred medication, opens site rotation for it, loading the
        /// medication list first if GetMedications has not filled it yet; with none or several,
        /// opens the log-data page. FirstOrDefault yields null when the preferred id is not in the
        /// list, and that null becomes the navigation parameter.
        /// </summary>
        private async void GoToSiteRotation()
        {
            var medIds = await AppPreferencesService.GetPreferredMedications();
            if (medIds.Count == 1)
            {
                if (Medications == null || Medications.Count == 0)
                {
                    Medications = await doseLoggingService.GetMedicationList();
                }
                var medication = Medications.FirstOrDefault(m => m.Id == medIds[0]);
                navigationService.NavigateTo<SiteRotationViewModel>(medication);
            }
            else
            {
                navigationService.NavigateTo<LogDataViewModel>();
            }
        }

        /// <summary>
        /// Starts independent background work on each navigation to the page: tracker and Google
        /// Fit sync, promo lookup, content texts, medications, the analytics user id and reminder
        /// checks. None of it is awaited, so the tasks finish in any order and each failure is only
        /// logged.
        /// </summary>
        public override void OnNavigationStarted(object parameters)
        {
            // Task.Run moves the sync to the thread pool, so its work starts off the calling
            // thread.
            Task.Run(() => GoogleFitDataSync().ContinueWithExceptionHandler(exception =>
            {
                if (exception != null)
                {
                    LogError("Unable to sync google fit from DashboardPage", exception);
                }
            }));

            CheckPromoStarter().ContinueWithExceptionHandler(exception =>
            {
                if (exception != null)
                {
                    LogError("Unable to get promo starter ", exception);
                }
            });

            GetTextDataFromContent().ContinueWithExceptionHandler(exception =>
            {
                if (exception != null)
                {
                    LogError("Unable to get Text data from content", exception);
                }
            });

            GetMedications().ContinueWithExceptionLogging("Error in fetching the medications list");
            SetUserIdToAppAnalytics();

            // The two reminder calls run in sequence inside one task, availability first, and a
            // failure in either is logged once.
            Task.Run(async () =>
            {
                await remindersManager.VerifyRemindersAvailability();
                await remindersManager.CheckForRemindersOnLogin();
            }).ContinueWithExceptionLogging("Error in fetching reminder settings");
        }

        /// <summary>
        /// PageAppearingConfiguration is not awaited, so IsRelavantDataAvailable runs here on the
        /// flags left by the previous load and refreshes the greeting and report state at once;
        /// each loader calls it again when it finishes.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            PageAppearingConfiguration().ContinueWithExceptionLogging("Failed in Page appearing config");
            IsRelavantDataAvailable();
        }

        /// <summary>
        /// Loading is marked incomplete before the listeners are set up, so their callbacks stay
        /// idle until UpdateLatestLoggingData finishes. The unit is read before the loads so the
        /// glucose value converts to the current preference. The onboarding, legal, attribute and
        /// FHIR R4 tasks start without being awaited; only the three data loads are awaited.
        /// </summary>
        public async Task PageAppearingConfiguration()
        {
            IsDataLoadingCompleted = false;
            _isNavigatingToDataPage = false;
            CheckSubOnBoarding = true;
            // Paired with the Unregister in OnPageDisappearing, so connectivity changes re-run the
            // glucose update only while the page is shown.
            IoCRegistry.Locate<IMessageQueue>().Register<ConnectivityChangeMessage>(this, UpdateBGMigrationProcess);
            SetupChangeListeners();
            CheckUserOnboardingStatus().ContinueWithExceptionHandler(exception =>
            {
                if (exception != null)
                {
                    LogError("Unable to check user's onboardingStatus", exception);
                }
            });

            navigationService.RemovePage<WorkflowPageViewModel>();

            DetermineLegalPopup().ContinueWithExceptionHandler(exception =>
            {
                if (exception != null)
                {
                    LogError("Unable to determine if we should show legal docs", exception);
                }
            });

            UpdateAttributesAsync().ContinueWithExceptionLogging("Unable to update tags at launch darkly portal");
            FhirR4Migration().ContinueWithExceptionLogging("Unable to migrate FHIR R4 docs");
            SetBGUnit();
            await UpdateLatestLoggingData();
        }

        /// <summary>
        /// Publishes the preferred glucose unit as text for binding and returns it so
        /// UpdateLastBGLogAsync converts the reading to that same unit. Without the preferences
        /// service it logs the problem and returns the type's default value.
        /// </summary>
        private UnitOfMeasure SetBGUnit()
        {
            if (appPreferencesService != null)
            {
                var unit = appPreferencesService.GetPreferredBgUnit();
                BGUnit = unit?.ToString();
                return unit;
            }
            else
            {
                LogError("AppPreferencesService is null at HomePageViewModel", null);
                return default;
            }
        }

        /// <summary>
        /// Runs the glucose, steps and insulin loads in parallel on the thread pool and waits for
        /// all three. The continuation is created without options, so IsDataLoadingCompleted turns
        /// true whether the loads succeed or fault, which re-enables the listener callbacks either
        /// way; each loader also catches its own exceptions. ConfigureAwait(false) lets the rest
        /// run on any thread.
        /// </summary>
        private async Task UpdateLatestLoggingData()
        {
            await Task.WhenAll(new List<Task>()
            {
                Task.Run(async () =>
                {
                    await UpdateLastBGLogAsync();
                }),
                Task.Run(async () =>
                {
                    await GetLatestStepsDataAsync();
                }),
                Task.Run(async () =>
                {
                    await GetLatestInsulinDataAsync();
                })
            }).ContinueWith((args) =>
            {
                IsDataLoadingCompleted = true;
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Tracker registration and sync always run. The Google Fit sync also needs the feature
        /// flag and a live connection, checked in that order, so no connection query is made while
        /// the feature is off.
        /// </summary>
        private async Task GoogleFitDataSync()
        {
            await healthMonitorService.RegisterAndSyncTrackers();
            if (IsGoogleFitEnabled)
            {
                var isConnected = await googleFitService.IsConnected();
                if (isConnected)
                {
                    await googleFitService.SyncData();
                }
            }
        }

        /// <summary>
        /// Falls back to an empty list when the service returns null and sorts by translated name,
        /// so the order follows the current language. Set replaces the field and raises a change
        /// notification only when the new list is a different instance.
        /// </summary>
        public async Task GetMedications()
        {
            Logging.Info("Refreshing Medications");
            List<IdmMedication> tempMeds = new List<IdmMedication>();         
            var medication = await DoseLoggingService.GetMedicationList();
            if (medication != null)
            {
                tempMeds = medication.OrderBy(o => o.TranslateName()).ToList();
            }

            Set(() => Medications, ref _medications, tempMeds);
        }

        /// <summary>
        /// Runs while the page is shown and a connectivity change arrives; it starts the glucose
        /// update without awaiting it, so errors surface only through that method's own catch.
        /// </summary>
        protected void UpdateBGMigrationProcess(ConnectivityChangeMessage connectivity)
        {
            UpdateLastBGLogAsync();
        }

        /// <summary>
        /// Used to get the text data from the reference lookup in the Dashboard page.
        /// </summary>
        /// <returns> Update the text data in the Dashboard page</returns>
        private async Task GetTextDataFromContent(bool isDataUpdated = false)
        {
            // When isDataUpdated is false, each text keeps any value already set and fills only
            // nulls from the reference lookup, with the resource string as fallback; when it is
            // true, every text is fetched again. The greeting differs: false takes the stored
            // Greeting entry, while true formats the resource greeting with the user's nickname,
            // which is null if there is no profile document.
            var greetingDB = ContentService.GetStringFromReferenceLookup("Greeting");
            GreetingText = isDataUpdated ? string.Format(AppResources.HomePageGreeting, (await UserProfileService.GetUserDoc())?.NickName) : greetingDB;

            // Example: on a later appearance DataVisPdrText1 is already filled, so the ?? keeps it
            // and skips the lookup, while a ReferenceLookup change passes true and replaces it.
            DataVisualizationEmptyStateTitle = !isDataUpdated ? DataVisualizationEmptyStateTitle ?? GetStringFromReferenceLookup(nameof(AppResources.DataVisualizationEmptyStateTitle), AppResources.DataVisualizationEmptyStateTitle)
                    : GetStringFromReferenceLookup(nameof(AppResources.DataVisualizationEmptyStateTitle), AppResources.DataVisualizationEmptyStateTitle);
            DataVisPdrText1 = !isDataUpdated ? DataVisPdrText1 ?? GetStringFromReferenceLookup(nameof(AppResources.DataVisPdrText1), AppResources.DataVisPdrText1) : GetStringFromReferenceLookup(nameof(AppResources.DataVisPdrText1), AppResources.DataVisPdrText1);
            DataVisPdrText2 = !isDataUpdated ? DataVisPdrText2 ?? GetStringFromReferenceLookup(nameof(AppResources.DataVisPdrText2), AppResources.DataVisPdrText2) : GetStringFromReferenceLookup(nameof(AppResources.DataVisPdrText2), AppResources.DataVisPdrText2);
            DashboardWithDataText= !isDataUpdated ? DashboardWithDataText ?? GetStringFromReferenceLookup(nameof(AppResources.DashboardWithDataText), AppResources.DashboardWithDataText) : GetStringFromReferenceLookup(nameof(AppResources.DashboardWithDataText), AppResources.DashboardWithDataText);
            DataVisualizationNoDataPt2 = !isDataUpdated ? DataVisualizationNoDataPt2 ?? GetStringFromReferenceLookup(nameof(AppResources.DataVisualizationNoDataPt2), AppResources.DataVisualizationNoDataPt2) : GetStringFromReferenceLookup(nameof(AppResources.DataVisualizationNoDataPt2), AppResources.DataVisualizationNoDataPt2);
            DataVisEmptyButtonText = !isDataUpdated ? DataVisEmptyButtonText ?? GetStringFromReferenceLookup(nameof(AppResources.DataVisEmptyButtonText), AppResources.DataVisEmptyButtonText) : GetStringFromReferenceLookup(nameof(AppResources.DataVisEmptyButtonText), AppResources.DataVisEmptyButtonText);
            DataVisualizationConnectBtn = !isDataUpdated ? DataVisualizationConnectBtn ?? GetStringFromReferenceLookup(nameof(AppResources.DataVisualizationConnectBtn), AppResources.DataVisualizationConnectBtn) : GetStringFromReferenceLookup(nameof(AppResources.DataVisualizationConnectBtn), AppResources.DataVisualizationConnectBtn);
            TermsAlertBody = !isDataUpdated ? TermsAlertBody ?? GetStringFromReferenceLookup(nameof(AppResources.TermsAlertBody), AppResources.TermsAlertBody) : GetStringFromReferenceLookup(nameof(AppResources.TermsAlertBody), AppResources.TermsAlertBody);
            PrivacyAlertBody = !isDataUpdated ? PrivacyAlertBody ?? GetStringFromReferenceLookup(nameof(AppResources.PrivacyAlertBody), AppResources.PrivacyAlertBody) : GetStringFromReferenceLookup(nameof(AppResources.PrivacyAlertBody), AppResources.PrivacyAlertBody);
            LegalHeader = !isDataUpdated ? LegalHeader ?? GetStringFromReferenceLookup(nameof(AppResources.LegalHeader), AppResources.LegalHeader) : GetStringFromReferenceLookup(nameof(AppResources.LegalHeader), AppResources.LegalHeader);
            TermsHeader = !isDataUpdated ? TermsHeader ?? GetStringFromReferenceLookup(nameof(AppResources.TermsHeader), AppResources.TermsHeader) : GetStringFromReferenceLookup(nameof(AppResources.TermsHeader), AppResources.TermsHeader);
            PrivacyNoticeHeader = !isDataUpdated ? PrivacyNoticeHeader ?? GetStringFromReferenceLookup(nameof(AppResources.PrivacyNoticeHeader), AppResources.PrivacyNoticeHeader) : GetStringFromReferenceLookup(nameof(AppResources.PrivacyNoticeHeader), AppResources.PrivacyNoticeHeader);
            ViewUpdatedDocument = !isDataUpdated ? ViewUpdatedDocument ?? GetStringFromReferenceLookup(nameof(AppResources.ViewUpdatedDocument), AppResources.ViewUpdatedDocument) : GetStringFromReferenceLookup(nameof(AppResources.ViewUpdatedDocument), AppResources.ViewUpdatedDocument);
            ViewUpdatedTerms = !isDataUpdated ? ViewUpdatedTerms ?? GetStringFromReferenceLookup(nameof(AppResources.ViewUpdatedTerms), AppResources.ViewUpdatedTerms) : GetStringFromReferenceLookup(nameof(AppResources.ViewUpdatedTerms), AppResources.ViewUpdatedTerms);
            ViewUpdatedPrivacy = !isDataUpdated ? ViewUpdatedPrivacy ?? GetStringFromReferenceLookup(nameof(AppResources.ViewUpdatedPrivacy), AppResources.ViewUpdatedPrivacy) : GetStringFromReferenceLookup(nameof(AppResources.ViewUpdatedPrivacy), AppResources.ViewUpdatedPrivacy);
            DataVisPdrButtonText = !isDataUpdated ? DataVisPdrButtonText ?? GetStringFromReferenceLookup(nameof(AppResources.DataVisPdrButtonText), AppResources.DataVisPdrButtonText) : GetStringFromReferenceLookup(nameof(AppResources.DataVisPdrButtonText), AppResources.DataVisPdrButtonText);
        }

        /// <summary>
        /// Skipped when no user lookup is stored yet, which leaves the analytics user id unchanged.
        /// </summary>
        private void SetUserIdToAppAnalytics()
        {
            var patientLookup = UserProfileService.GetUserLookupUnsafe();
            if (patientLookup != null)
            { 
                EventLogService.SetUserId(patientLookup.SupportIdentifier);
            }
        }

        /// <summary>
        /// Both legal pages share one HTML content view model; the page type picks which document
        /// it shows.
        /// </summary>
        private void GoToTermsAndConditionsPage()
        {
            SettingsParams settingParams = new SettingsParams()
            {
                PageTitle = AppResources.SettingsTermsAndConditionsTitle,
                PageType = SettingsHTMLPageType.T_N_C
            };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(settingParams);
        }

        private void GoToPrivacyNoticePage()
        {
            SettingsParams settingParams = new SettingsParams()
            {
                PageTitle = AppResources.SettingsPrivacyNoticeTitle,
                PageType = SettingsHTMLPageType.PRIVACY_NOTICE
            };
            navigationService.NavigateTo<SettingsHtmlContentViewModel>(settingParams);
        }

        /// <summary>
        /// Navigates only when the tapped tile shows a real value, one that is neither empty nor
        /// the "-" placeholder. For example, tapping the insulin tile while LatestInsulinDose is
        /// "-" does nothing, and tapping it with "4" opens the data page. The any-data flag is
        /// passed as the navigation parameter, and _isNavigatingToDataPage blocks further taps
        /// until the dashboard appears again.
        /// </summary>
        private void GotoDataVisualization(LogDataType callingFrom)
        {
            var navigateToBG = callingFrom.Equals(LogDataType.BLOOD_GLUCOSE) && !string.IsNullOrEmpty(BGValue) && !BGValue.Equals(NodataAvailableValue);
            var navigateToInsulin = callingFrom.Equals(LogDataType.INSULIN) && !string.IsNullOrEmpty(LatestInsulinDose) && !LatestInsulinDose.Equals(NodataAvailableValue);
            var navigateToSteps = callingFrom.Equals(LogDataType.STEPS) && !string.IsNullOrEmpty(StepCount) && !StepCount.Equals(NodataAvailableValue);
            if ((navigateToBG || navigateToInsulin || navigateToSteps) && !_isNavigatingToDataPage)
            {
                navigationService.NavigateTo<DataVisualizationViewModel>(IsAnyRelavantDataAvailable);
                _isNavigatingToDataPage = true;
            }
        }

        private void GoToDeviceAndApps()
        {
            navigationService.NavigateTo<DeviceViewModel>();
        }

        private void GoToPdr()
        {
            navigationService.NavigateTo<PdrPopupViewModel>();
        }

        /// <summary>
        /// Because of ConfigureAwait(false), the promo and visibility setters may run off the UI
        /// thread. A null result keeps the previous promo list. Since null?.Count &gt; 0 evaluates
        /// to false, visibility is cleared for a null result as well as for an empty list.
        /// </summary>
        private async Task CheckPromoStarter()
        {
            try
            {
                var promoStarter = await ContentSelectorService.GetStarterPromo().ConfigureAwait(false);

                if (promoStarter != null)
                {
                    Set(() => Promo, ref _promo, promoStarter);
                }

                IsPromoVisible = promoStarter?.Count > 0;
            }
            catch (Exception e)
            {
                LogError("Unable to get promo starter from Dashboard page ", e);
            }
        }

        /// <summary>
        /// Retrieves a DateRange from the start of 2018 to the current time.
        /// </summary>
        /// <returns>The date range from2018 to current.</returns>
        private DateRange GetDateRangeFrom2018ToCurrent()
        {
            // Starts on 1 January 2018 at 00:01:01 with a zero offset and ends at the local
            // current time.
            var from2018ToNow = new DateRange(DateRange.DateRangeType.Custom)
            {
                StartDateTime = new DateTimeOffset(2018, 1, 1, 0, 1, 1, TimeSpan.Zero),
                EndDateTime = DateTimeOffset.Now
            };
            return from2018ToNow;
        }

        /// <summary>
        /// Removes all four repository subscriptions and sets their tokens to null, so a later
        /// SetupChangeListeners creates new subscriptions instead of resuming removed ones.
        /// </summary>
        public override void Cleanup()
        {
            RepoService.RemoveDocumentChangeListener(_glucoseChangeListener);
            RepoService.RemoveDocumentChangeListener(_insulinChangeListener);
            RepoService.RemoveDocumentChangeListener(_stepCountChangeListener);
            RepoService.RemoveDocumentChangeListener(_referenceLookupChangeListener);
            _glucoseChangeListener = null;
            _insulinChangeListener = null;
            _stepCountChangeListener = null;
            _referenceLookupChangeListener = null;
            base.Cleanup();
        }

        /// <summary>
        /// Pausing instead of removing lets SetupChangeListeners resume the same subscriptions when
        /// the page returns; null tokens are skipped, so the call does nothing before the first
        /// setup.
        /// </summary>
        private void PauseChangeListeners()
        {
            _glucoseChangeListener?.Pause();
            _insulinChangeListener?.Pause();
            _stepCountChangeListener?.Pause();
            _referenceLookupChangeListener?.Pause();
        }
        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            PauseChangeListeners();
            IoCRegistry.Locate<IMessageQueue>().Unregister<ConnectivityChangeMessage>(this);
        }

        /// <summary>
        /// For each tracked document type, creates a subscription when there is none or the old one
        /// is deactivated, and otherwise resumes the paused one. The glucose, insulin and steps
        /// callbacks start a refresh only when IsDataLoadingCompleted is true, and they run it on
        /// the thread pool; the glucose callback passes forceRefresh true to GetLastAsync.
        /// </summary>
        private void SetupChangeListeners()
        {
            if (_glucoseChangeListener == null || _glucoseChangeListener.IsDeactivated)
            {
                _glucoseChangeListener = RepoService.AddDocumentChangeListener<BGEvents>(null,
                (sender, eve) =>
                {
                    if (IsDataLoadingCompleted)
                    {
                        Task.Run(async () =>
                        {
                            await UpdateLastBGLogAsync(true);
                        }).ContinueWithExceptionLogging("Unable to determine last bg log");
                    }
                });
            }
            else
            {
                _glucoseChangeListener.Resume();
            }
            if (_insulinChangeListener == null || _insulinChangeListener.IsDeactivated)
            {
                _insulinChangeListener = RepoService.AddDocumentChangeListener<DoseEvent>(null,
                (sender, eve) =>
                {
                    if (IsDataLoadingCompleted)
                    {
                        Task.Run(async () =>
                        {
                            await GetLatestInsulinDataAsync();
                        }).ContinueWithExceptionLogging("Unable to determine last insulin log");
                    }
                });
            }
            else
            {
                _insulinChangeListener.Resume();
            }
            if (_stepCountChangeListener == null || _stepCountChangeListener.IsDeactivated)
            {
                _stepCountChangeListener = RepoService.AddDocumentChangeListener<StepCountEvent>(null,
                (sender, eve) =>
                {
                    if (IsDataLoadingCompleted)
                    {
                        Task.Run(async () =>
                        {
                            await GetLatestStepsDataAsync();
                        }).ContinueWithExceptionLogging("Unable to determine last stepcount log");
                    }
                });
            }
            else
            {
                _stepCountChangeListener.Resume();
            }
            if (_referenceLookupChangeListener == null || _referenceLookupChangeListener.IsDeactivated)
            {
                // The reference lookup subscription has no loading guard: every change refetches
                // the dashboard texts through UpdateTextFromReferenceLookup.
                _referenceLookupChangeListener = RepoService.AddDocumentChangeListener<ReferenceLookup>(null,
                 UpdateTextFromReferenceLookup);
            }
            else
            {
                _referenceLookupChangeListener.Resume();
            }
            
        }

        /// <summary>
        /// Passing true makes GetTextDataFromContent refetch every text and rebuild the greeting
        /// with the nickname.
        /// </summary>
        private void UpdateTextFromReferenceLookup(object sender, RepoQueryChangedEventArgs<ReferenceLookup> referenceLookupEventArgs)
        {
            GetTextDataFromContent(true).ContinueWithExceptionHandler(exception =>
            {
                if (exception != null)
                {
                    LogError("error updating the text from reference lookup ", exception);
                }
            });
        }

        /// <summary>
        /// Shows at most one alert per call: a combined alert when both terms and privacy need
        /// updating, otherwise one alert for whichever is required. The read date of each shown
        /// document is stored after the alert closes, whatever the user chose. The analytics event
        /// is sent only when an alert was shown; the method returns early when the page is not
        /// ready or nothing needs showing.
        /// </summary>
        private async Task DetermineLegalPopup()
        {
            try
            {
                if (!IsReady)
                {
                    return;
                }

                var isTocUpdated = await personalDataService.IsToCUpdateRequired();
                var isPrivacyUpdated = await personalDataService.IsPrivacyUpdateRequired();
                Dictionary<string, string> eventProperties = new Dictionary<string, string>();
                ModalResultMessage message;
                if (isPrivacyUpdated && isTocUpdated)
                {
                    eventProperties.Add("Legal Documents Alert Displayed", "True");
                    var parameter = new BDMessageAlertModalViewModel.BDMessageAlertVMParameter
                    {
                        Title = LegalHeader,
                        Body = PrivacyAlertBody + "\n\n" + TermsAlertBody,
                        ConfirmButtonText = ViewUpdatedPrivacy,
                        DefaultButtonText = ViewUpdatedTerms,
                        CancelButtonText = AppResources.Ok,
                    };

                    message = await navigationService.NavigateToAlertModalForResult<BDMessageAlertModalViewModel>(parameter);
                    await personalDataService.AddPrivacyReadDate(DateTimeOffset.Now);
                    await personalDataService.AddToCReadDate(DateTimeOffset.Now);
                    // Results are matched by button text, so the privacy branch wins if the two
                    // texts are equal; any other result, such as the OK button, records that no
                    // document was viewed.
                    if (message.ResultData.Equals(ViewUpdatedPrivacy))
                    {
                        eventProperties.Add("Privacy Notice Document Viewed", "True");
                        // Navigate to Privacy url.
                        GoToPrivacyNoticePage();
                    }
                    else if (message.ResultData.Equals(ViewUpdatedTerms))
                    {
                        eventProperties.Add("Terms And Conditions Document Viewed", "True");
                        // Navigate to Terms & Conditions url.
                        GoToTermsAndConditionsPage();
                    }
                    else
                    {
                        eventProperties.Add("Legal Documents Viewed", "False");
                    }
                }
                else if (isTocUpdated)
                {
                    eventProperties.Add("Terms And Conditions Alert Displayed", "True");
                    var parameter = new BDMessageAlertModalViewModel.BDMessageAlertVMParameter
                    {
                        Title = TermsHeader,
                        Body = TermsAlertBody,
                        ConfirmButtonText = ViewUpdatedDocument,
                        CancelButtonText = AppResources.Ok,
                    };

                    message = await navigationService.NavigateToAlertModalForResult<BDMessageAlertModalViewModel>(parameter);
                    await personalDataService.AddToCReadDate(DateTimeOffset.Now); // always update you have seen it whether to came to view or not
                    if (message.ResultData.Equals(ViewUpdatedDocument))
                    {
                        eventProperties.Add("Terms And Conditions Document Viewed", "True");
                        // Navigate to TOC
                        GoToTermsAndConditionsPage();
                    }
                    else
                    {
                        eventProperties.Add("Terms And Conditions Document Viewed", "False");
                    }
                }
                else if (isPrivacyUpdated)
                {
                    eventProperties.Add("Privacy Notice Alert Displayed", "True");
                    var parameter = new BDMessageAlertModalViewModel.BDMessageAlertVMParameter
                    {
                        Title = PrivacyNoticeHeader,
                        Body = PrivacyAlertBody,
                        ConfirmButtonText = ViewUpdatedDocument,
                        CancelButtonText = AppResources.Ok,
                    };

                    message = await navigationService.NavigateToAlertModalForResult<BDMessageAlertModalViewModel>(parameter);
                    await personalDataService.AddPrivacyReadDate(DateTimeOffset.Now); // always update you have seen it whether to came to view or not
                    if (message.ResultData.Equals(ViewUpdatedDocument))
                    {
                        eventProperties.Add("Privacy Notice Document Viewed", "True");
                        // Navigate to Privacy URL
                        GoToPrivacyNoticePage();
                    }
                    else
                    {
                        eventProperties.Add("Privacy Notice Document Viewed", "False");
                    }
                }
                else
                {
                    return;
                }
                analyticsService.TrackEventInBackground("Terms of Service - Update Prompt", eventProperties );
            }
            catch (Exception ex)
            {
                LogError("Error prompting for new T&C: ", ex);
            }
        }

        /// <summary>
        /// Chooses one of three paths. It reports on a cleanup the command cannot start, runs the
        /// legacy glucose cleanup while legacy documents exist, or, once none remain, reads the
        /// latest reading into the glucose tile. Every path that reaches the end broadcasts the
        /// status with the service's progress and recomputes the dashboard state.
        /// </summary>
        private async Task UpdateLastBGLogAsync(bool forceRefresh = false)
        {
            try
            {
                // When the cleanup command cannot execute, the method reads no data: it reports
                // WifiNeeded when offline and OnGoing otherwise, with the service's stored
                // progress, and returns.
                if (!_initiateBGCleanupCommand.CanExecute(null))
                {
                    if (!connectivity.IsConnected)
                    {
                        BGStatus = MigrationStatusType.WifiNeeded;
                        IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage()
                        {
                            Status = BGStatus,
                            MigrationStatusInPercentage = _bgEventDataService.BGMigrationProgress,
                        });
                        return;
                    }

                    if (BGStatus != MigrationStatusType.OnGoing)
                        BGStatus = MigrationStatusType.OnGoing;

                    IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage()
                    {
                        Status = BGStatus,
                        MigrationStatusInPercentage = _bgEventDataService.BGMigrationProgress,
                    });
                    return;
                }
                else if (_bgEventDataService.DoWeHaveLegacyDocs())
                {
                    // While legacy documents remain and the device is offline, the method reports
                    // WifiNeeded and returns without touching the tile data.
                    if (!connectivity.IsConnected)
                    {
                        BGStatus = MigrationStatusType.WifiNeeded;
                        //So when dashboard page opens show the previous state of data only for the first time. Updating here with saved data.
                        if (_bgEventDataService.BGMigrationProgress == 0)
                        {
                            var me = UserProfileService?.GetUserDocUnsafe();
                            var currentProgress = LocalPreferences.Get($"DocProcessed{me.Id}", 0);
                            var totalProgress = LocalPreferences.Get($"TotalCount{me.Id}", 0);
                            // Restores the saved progress as a percentage capped at 100. For
                            // example, 30 processed of 40 gives 75, 50 of 40 gives 125 capped to
                            // 100, and a saved total of 0 gives 0 with no division. The keys
                            // include the user id, so each user keeps separate counts.
                            MigrationStatusInPercentage = (totalProgress != 0) ? (((double)currentProgress / (double)totalProgress) * 100) > 100 ? 100 : ((double)currentProgress / (double)totalProgress) * 100 : 0;
                            _bgEventDataService.BGMigrationProgress = MigrationStatusInPercentage;
                        }

                        IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage()
                        {
                            Status = BGStatus,
                            MigrationStatusInPercentage = _bgEventDataService.BGMigrationProgress,
                        });
                        return;
                    }

                    var docDoundInDocstore = await _bgEventDataService.GetDocumentCountAsync();
                    // No legacy documents are left to migrate, so cleanup does not start and the
                    // banner returns to its default state.
                    if (docDoundInDocstore <= 0)
                    {
                        BGStatus = MigrationStatusType.Default;
                        IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage()
                        {
                            Status = BGStatus,
                            MigrationStatusInPercentage = _bgEventDataService.BGMigrationProgress,
                        });
                        return;
                    }

                    // When cleanup cannot continue, the status becomes WifiNeeded and flows to the
                    // common broadcast below. When it can, the command starts
                    // InitiateCleanupAsync, which sets OnGoing and reports progress itself.
                    if (_bgEventDataService.CanContinueCleanup()) {
                        if (_initiateBGCleanupCommand.CanExecute(null))
                        {
                            _initiateBGCleanupCommand.Execute(null);
                        }
                    }
                    else
                    {
                        BGStatus = MigrationStatusType.WifiNeeded;
                    }
                }
                else
                {
                    // Guards against overlapping loads when change listeners, connectivity
                    // messages and page appearance all trigger this at once. The flag is reset on
                    // every exit below, including the exception path.
                    if (IsBgDataLoading)
                    {
                        return ;
                    }

                    IsBgDataLoading = true;
                    BGStatus = MigrationStatusType.Default;
                    var lastRecord = await _bgEventDataService.GetLastAsync(forceRefresh: forceRefresh);
                    // A null result means there is no reading at all. The tile is hidden, the
                    // migration preference is still marked Done, and the method returns before the
                    // common broadcast.
                    if (lastRecord == null)
                    {
                        CanShowBGGraph = false;
                        IsBgDataLoading = false;
                        IsRelavantDataAvailable();
                        await AppPreferencesService.UpdateBGMigrationStatusAsync(BGMigrationStatus.Done);
                        return;
                    }

                    var cultureInfo = IoCRegistry.Locate<ILocalize>().GetCurrentCultureInfo();
                    var unit = SetBGUnit();
                    // The reading is converted to the preferred unit and formatted with the
                    // current culture, so the decimal separator follows the device language. A
                    // null formatted value becomes an empty string, which GotoDataVisualization
                    // treats as no data.
                    BGValue = lastRecord.Quantity.ConvertTo(unit).ValueString(cultureInfo) ?? "";
                    
                    //Determine if it was today or another day
                    if (lastRecord.DateTime.Year == DateTimeOffset.Now.Year &&
                        lastRecord.DateTime.Month == DateTimeOffset.Now.Month &&
                        lastRecord.DateTime.Day == DateTimeOffset.Now.Day)
                    {
                        BGRecentLogTime = string.Format(AppResources.DataVisBgLastLoggedToday,
                            BundleResourceManager.TranslateTime(lastRecord.DateTime));
                    }
                    else
                    {
                        // A reading from an earlier day shows its date. A MinValue timestamp
                        // counts as unset and shows the no-data text. The same-day test compares
                        // the reading's year, month and day in its own offset against the local
                        // current time.
                        BGRecentLogTime = lastRecord.DateTime > DateTimeOffset.MinValue ?
                        string.Format(AppResources.DataVisBgLastLogged, BundleResourceManager.TranslateDate(lastRecord.DateTime)) : AppResources.DataVisBgLastLoggedNoData;
                    }

                    CanShowBGGraph = true;
                    await AppPreferencesService.UpdateBGMigrationStatusAsync(BGMigrationStatus.Done);
                    IsBgDataLoading = false;
                }

                IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage()
                {
                    Status = BGStatus,
                    MigrationStatusInPercentage = _bgEventDataService.BGMigrationProgress,
                });
                IsRelavantDataAvailable();
            }
            catch (Exception ex)
            {
                IsBgDataLoading = false;
                LogError("Error in UpdateLastBGLogAsync", ex);
            }
        }

        /// <summary>
        /// Pauses the glucose listener during processing, so changes made by the cleanup start no
        /// refreshes. On each progress callback it stores the callback value locally and broadcasts
        /// OnGoing with the service's BGMigrationProgress. It then resumes the listener and re-runs
        /// UpdateLastBGLogAsync, which continues the cleanup or, once no legacy documents remain,
        /// loads the latest reading. An exception is logged, and the resume and refresh are then
        /// skipped.
        /// </summary>
        private async Task InitiateCleanupAsync()
        {
            try
            {
                _glucoseChangeListener.Pause();
                BGStatus = MigrationStatusType.OnGoing;
                await _bgEventDataService.ProcessLegacyRecordsAndFhirDocs((progress) =>
                {
                    BGStatus = MigrationStatusType.OnGoing;
                    MigrationStatusInPercentage = progress;
                    IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage()
                    {
                        Status = BGStatus,
                        MigrationStatusInPercentage = _bgEventDataService.BGMigrationProgress,
                    });
                });
                _glucoseChangeListener.Resume();
                await UpdateLastBGLogAsync();
            }
            catch (Exception ex)
            {
                LogError("Error in InitiateCleanupAsync", ex);
            }
        }

        /// <summary>
        /// Runs the FHIR R4 migration only when three things hold: no legacy glucose documents
        /// remain, a first main sync has completed in this session or was recorded for this user,
        /// and preferences show the migration as incomplete. During the migration all three tiles
        /// are hidden and every listener is paused; afterwards the listeners resume and all tiles
        /// reload.
        /// </summary>
        private async Task FhirR4Migration()
        {
           
            // Documents whose R4 upgrade failed get up to five retries across calls. Counts 0 to 4
            // reset the completion status and increment the count, so the migration runs again; at
            // 5 the migration is marked complete and the flag is cleared. For example, the fifth
            // retry raises the count to 5, and the sixth call gives up.
            if (CouchbaseSerializer.IsFhirR4UpgradeRequiredForFailedDocs)
            {
                var fhirRetryCount = LocalPreferences.Get("FhirRetryCount", 0);
                if(fhirRetryCount<5)
                {
                    await AppPreferencesService.UpdateFhirR4MigrationStatus(false);
                    LocalPreferences.Set("FhirRetryCount", ++fhirRetryCount);
                }
                else
                {
                    await AppPreferencesService.UpdateFhirR4MigrationStatus(true);
                    CouchbaseSerializer.IsFhirR4UpgradeRequiredForFailedDocs = false;
                }
            }
            var isFhirR4MigrationRequired = !IoCRegistry.Locate<IAppPreferencesService>().IsFhirR4MigrationComplete();
            var me = await UserProfileService?.GetUserDoc();
          
            // The user's id keys the per-user first-sync preference, which covers a first main
            // sync recorded in an earlier session.
            if (!_bgEventDataService.DoWeHaveLegacyDocs() &&
                (DocstoreManager.IsFirstMainSyncCompleted ||
                LocalPreferences.Get($"FirstMainSync{me.Id}", false)) &&
                isFhirR4MigrationRequired)
            {
                // Announces that migration has started so the progress UI shows 0%, only once the
                // preconditions above hold.
                IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage()
                {
                    Status = MigrationStatusType.OnGoing,
                    MigrationStatusInPercentage = 0,
                    IsFhiMigrationInProgess = true,
                });
                // Hiding the tiles also resets each one to its placeholder through the graph
                // setters while the data is migrated.
                CanShowBGGraph = false;
                CanShowInsulinGraph = false;
                CanShowStepsGraph = false;
                IsFhirMigrationInProgress = true;
                FhirR4MigrationStatus = MigrationStatusType.OnGoing;
                // The listeners are paused so that documents changed by the migration start no
                // refreshes; the reload afterwards reads every tile once.
                PauseChangeListeners();
                await fhirR4MigrationService.IntiateFhirR4Migration();
                _glucoseChangeListener.Resume();
                _insulinChangeListener.Resume();
                _stepCountChangeListener.Resume();
                _referenceLookupChangeListener.Resume();
                await UpdateLatestLoggingData();
            }
        }

        /// <summary>
        /// Receives both kinds of migration on the shared MigrationMessage. Only messages flagged
        /// as FHIR update the FHIR status and percentage, so the glucose cleanup messages, which
        /// are sent without the flag, leave them unchanged.
        /// </summary>
        protected void UpdateFhirMigrationProgress(MigrationMessage message)
        {
            if (message.IsFhiMigrationInProgess)
            {
                FhirR4MigrationStatus = message.Status;
                MigrationStatusInPercentage = message.MigrationStatusInPercentage;
            }
        }

        /// <summary>
        /// A completed slim sync re-runs the FHIR R4 check and, while no promo is shown, retries
        /// the promo lookup.
        /// </summary>
        protected void InitiateFhirMigration(SyncMessage message)
        {
            if (message.IsSlimSyncComplete)
            {
                FhirR4Migration().ContinueWithExceptionLogging("Error in FHIR R4 migration");
                if (!IsPromoVisible)
                {
                    CheckPromoStarter().ContinueWithExceptionHandler(exception =>
                    {
                        if (exception != null)
                        {
                            LogError("Unable to get promo starter ", exception);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Drops the call if a load is already running. A null latest dose hides the tile and
        /// clears the recent dose. That early return still runs the finally block, which resets the
        /// loading flag, sets shortcut visibility and recomputes the dashboard state.
        /// </summary>
        public async Task GetLatestInsulinDataAsync()
        {
            try
            {
                if (IsInsulinDataLoading)
                    return;
                IsInsulinDataLoading = true;              

                var doseEvent = await doseLoggingService.GetLatestDose();

                if (doseEvent == null)
                {
                    CanShowInsulinGraph = false;
                    RecentInsulinData = null;
                    return;
                }

                // A missing dosage leaves the dose null instead of "-", and GotoDataVisualization
                // also treats a null dose as no data.
                LatestInsulinDose = doseEvent?.Dosage?.Value.ToString();

                // A null or absent timestamp clears the time text instead of showing the no-data
                // text.
                if (doseEvent?.TimeStamp != null && doseEvent.TimeStamp.Value != null)
                {
                    if (doseEvent.TimeStamp.Value.DateTime.Year == DateTimeOffset.Now.Year &&
                                        doseEvent.TimeStamp.Value.DateTime.Month == DateTimeOffset.Now.Month &&
                                        doseEvent.TimeStamp.Value.DateTime.Day == DateTimeOffset.Now.Day)
                    {
                        InsulinRecentLogTime = string.Format(AppResources.DataVisBgLastLoggedToday,
                            BundleResourceManager.TranslateTime(doseEvent.TimeStamp.Value));
                    }
                    else
                    {
                        InsulinRecentLogTime = doseEvent.TimeStamp.Value > DateTimeOffset.MinValue ?
                        string.Format(AppResources.DataVisBgLastLogged, BundleResourceManager.TranslateDate(doseEvent.TimeStamp.Value)) : AppResources.DataVisBgLastLoggedNoData;
                    }
                }
                else
                    InsulinRecentLogTime = string.Empty;

                CanShowInsulinGraph = true;

                // The site rotation history runs from midnight seven days ago, local time, to now;
                // on the 10th, for example, it starts at the 3rd at 00:00. Sorting by timestamp in
                // descending order makes the first item the most recent dose.
                if (IsSiteRotationAvailable)
                {
                    LastSevenDaysInsulinData = new List<IDoseEvent>();
                    var yesterday = DateTimeOffset.Now;
                    var last7ThDay = new DateTimeOffset(System.DateTime.Today.AddDays(-7));

                    var doseHistory = await doseLoggingService.GetDoseHistory(last7ThDay, yesterday);

                    // The list and the recent dose are assigned on the main thread. The dispatch
                    // is queued, so the finally block can run before RecentInsulinData changes.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (doseHistory != null && doseHistory.Any())
                        {
                            
                            LastSevenDaysInsulinData = doseHistory.OrderByDescending(x => x.TimeStamp).ToList();
                            RecentInsulinData = LastSevenDaysInsulinData.FirstOrDefault();
                        }
                        else
                            RecentInsulinData = null;
                        
                    });
                }
            }
            catch (Exception ex)
            {
                LogError("Unable to get the latest insulin data", ex);
            }
            finally
            {
                // Runs on every exit, including the early return and exceptions, so the loading
                // flag is always cleared.
                IsInjectionShortcutVisible = IsSiteRotationAvailable;

                IsRelavantDataAvailable();
                IsInsulinDataLoading = false;
            }
        }

        /// <summary>
        /// Drops the call if a load is running. An event that exists shows the tile even when its
        /// value is missing; the count then shows "-", so tapping the tile does nothing. A same-day
        /// event shows only the today label, not a time, unlike the glucose and insulin tiles.
        /// </summary>
        public async Task GetLatestStepsDataAsync()
        {
            try
            {
                if (IsStepsDataLoading)
                    return;
                IsStepsDataLoading = true;

                var latestStepCountEvent = await IoCRegistry.Locate<IActivityService>().GetLatestStepCountEvent();

                if (latestStepCountEvent == null)
                { 
                    CanShowStepsGraph = false;
                }
                else
                {
                    CanShowStepsGraph = true;
                    var stepsvalue = latestStepCountEvent.GetValueAsInt();
                    StepCount = stepsvalue.HasValue ?  stepsvalue.ToString() : NodataAvailableValue;

                    if (latestStepCountEvent.TimeStamp.HasValue)
                    {
                        var statusDate = latestStepCountEvent.TimeStamp.Value.DateTime;
                        if (statusDate.Year == DateTimeOffset.Now.Year &&
                                            statusDate.Month == DateTimeOffset.Now.Month &&
                                            statusDate.Day == DateTimeOffset.Now.Day)
                        {
                            ActivityRecentLogTime = AppResources.DateRangeToday;
                        }
                        else
                        {
                            // An earlier day shows its date, and default(DateTime) counts as unset
                            // and shows the no-data text.
                            ActivityRecentLogTime = statusDate > default(DateTime) ?
                            string.Format(AppResources.DataVisBgLastLogged, BundleResourceManager.TranslateDate(statusDate)) : AppResources.DataVisBgLastLoggedNoData;
                        }
                    }
                    else
                    {
                        ActivityRecentLogTime = AppResources.DataVisBgLastLoggedNoData;
                    }

                }
                // Recomputed only when the load succeeds; an exception leaves the dashboard state
                // as it was.
                IsRelavantDataAvailable();
            }
            catch (Exception ex)
            {
                LogError("Unable to get the latest stepcount data", ex);
            }
            finally
            {
                IsStepsDataLoading = false;
            }
        }

        /// <summary>
        /// Derives all greeting and report state from the three graph flags. Both availability
        /// flags get the same value, so the footer, the pill text and the footer visibility all
        /// depend on that one value. With any tile showing data, the footer shows the with-data
        /// text and the pill shows the button text; with none, both are empty and the footer is
        /// hidden. CanShowPDRReport also needs IsPDRReportAvailable and a glucose migration status
        /// of Done. Insights are polled on every call.
        /// </summary>
        private void IsRelavantDataAvailable()
        {
            IsDataAvailable = CanShowBGGraph || CanShowInsulinGraph || CanShowStepsGraph;
            IsAnyRelavantDataAvailable = CanShowBGGraph || CanShowInsulinGraph || CanShowStepsGraph;
            GreetingFooter = IsDataAvailable? DashboardWithDataText : string.Empty;
            GreetingPillText = IsDataAvailable && IsAnyRelavantDataAvailable ? DataVisEmptyButtonText : IsDataAvailable ? DataVisEmptyButtonText : string.Empty;
            IsGreetingFooterVisible = IsDataAvailable && IsAnyRelavantDataAvailable && IsDataAvailable;
            CanShowPDRReport = IsPDRReportAvailable && IsDataAvailable && AppPreferencesService.BGMigrationStatus == BGMigrationStatus.Done;
            InsightViewModel.PollInsights();
        }
    }
    #endregion
}
