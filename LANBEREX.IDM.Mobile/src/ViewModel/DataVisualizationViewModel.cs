/*
 * Backs the data screen: it loads blood glucose, insulin and step records for a chosen date range,
 * turns them into chart statistics and a date-grouped history list, and handles deleting entries
 * and building report data. Choosing a range through SelectedDateRange starts
 * GetLogDataForDateRange. Under a lock, that method clears the affected values, computes the time
 * window, runs the medication, summary and insulin loaders together, and then rebuilds the grouped
 * history with GetSortedHistory. While the page is shown, repository change listeners call
 * per-type handlers that either rebuild the month list through PopulateDateRanges or reload only
 * the changed data type. Blood glucose updates are ignored unless BGStatus is Default, a value
 * that UpdateBGMigrationStatus keeps current from connectivity messages and the legacy-document
 * cleanup state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Collections.ObjectModel;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class DataVisualizationViewModel : BaseBDViewModel
    {
        #region Properties

        private bool _reloadData;

        /// <summary>
        /// Set after an entry is deleted from the history list; OnPageDisappearing reads it to
        /// rebuild the month list and then clears it.
        /// </summary>
        private bool _isLogDeleted;

        /// <summary>
        /// Backing field of UserPreferredBGUOM. Its setter also derives the target band and the
        /// chart's axis top, so assign through the property to keep those in step.
        /// </summary>
        private UnitOfMeasure userPreferredBGUOM;

        /// <summary>
        /// Starts empty, and the Medications setter turns null into an empty list, so the
        /// medication-name lookup in GetDoseEventLog never iterates a null list.
        /// </summary>
        private List<IdmMedication> _medications = new List<IdmMedication>();
        private List<DateRange> _dateRanges;
        private BloodGlucoseData _bloodGlucoseLogData;
        private List<InsulinDoseData> _insulinDoseLogData;
        /// <summary>
        /// Starts empty, and the InsulinHistory setter replaces null with an empty list, so
        /// GetSortedHistory can enumerate it without extra checks.
        /// </summary>
        private IList<DailyInsulinLoggingSummary> _insulinHistory = new List<DailyInsulinLoggingSummary>();
        private DailyLoggingData _dailyLoggingData;
        private StepCountData _stepCountData;
        private IList<DailyLoggingSummary> _bloodGlucoseHistory;
        private ObservableCollection<GroupedDoseEvent> _groupedInsulinHistory;
        private ObservableCollection<OverviewInsulinItem> _overviewInsulinList;
        private DateRange _selectedDateRange;

        private IDeepLinkHandler deepLinkHandler;

        public bool DataLoaded { get; set; }

        /// <summary>
        /// Taken from the navigation parameter in OnNavigationStarted when that parameter is a
        /// bool; any other parameter type leaves it unchanged.
        /// </summary>
        public bool IsDataLoggedinLast7Days { get; set; }
        
        private IFhirR4MigrationService fhirR4MigrationService =>  IoCRegistry.Locate<IFhirR4MigrationService>();

        /// <summary>
        /// Tokens returned by the repository when listening starts. SetupChangeListeners resumes a
        /// live token rather than registering a second listener, and Cleanup removes all three and
        /// sets them to null.
        /// </summary>
        private RepoChangeListenerToken _glucoseChangeListener;
        private RepoChangeListenerToken _insulinChangeListener;
        private RepoChangeListenerToken _stepCountChangeListener;


        #endregion
        #region visibility property for ShowDataEmptyState view
       
        public override Type ActiveBottomTab => typeof(DataVisualizationViewModel);

        public UnitOfMeasure UserPreferredBGUOM
        {
            get => userPreferredBGUOM;
            // Each assignment reads the target band for the new unit from app preferences and
            // picks a fixed chart top: 290 mg/dL when the unit is null or mg/dL, otherwise 16
            // mmol/L.
            set
            {
                userPreferredBGUOM = value;

                GraphicalBGMin = AppPreferencesService.TargetBgRangeLow(userPreferredBGUOM);
                GraphicalBGMax = AppPreferencesService.TargetBgRangeHigh(userPreferredBGUOM);

                // A null unit falls into the mg/dL branch, so the axis top is set even before a
                // preferred unit is known.
                if (userPreferredBGUOM == null || userPreferredBGUOM.Equals(UnitOfMeasure.MilligramsPerDeciliter))
                {
                    GraphicalBGAxisHigh = new BDQuantity(290, UnitOfMeasure.MilligramsPerDeciliter);
                }
                else
                {
                    GraphicalBGAxisHigh = new BDQuantity(16, UnitOfMeasure.MillimolesPerLiter);
                }
            }
        }

        /// <summary>
        /// Whether should show insulin data data visualization
        /// no glucose data logged
        /// </summary>
        public bool CanShowInsulinGraph
        {
            get
            {
                // Null until a load has run. The finally block of GetLogDataForDateRange replaces
                // null with an empty list, so after a load the answer depends only on whether any
                // entry exists.
                if (InsulinDoseLogData is null)
                {
                    return false;
                }

                return InsulinDoseLogData.Any();
            }
        }

        /// <summary>
        /// Whether should show BG data data visualization
        /// no glucose data logged
        /// </summary>
        public bool CanShowBGGraph
        {
            get
            {
                // While the cleanup is in progress, the chart stays hidden even when glucose data
                // is present.
                if (IsBGCleanupInProgress)
                {
                    return false;
                }

                if (BloodGlucoseLogData?.Average == null)
                {
                    return false;
                }

                // An average of exactly -1 hides the chart; any other value, zero included, shows
                // it.
                return !(BloodGlucoseLogData.Average.Value).Equals(-1M);
            }
        }

        /// <summary>
        /// Whether should hide ALL data data visualization when BG cleanup is on-going
        /// </summary>
        public bool IsBGCleanupInProgress
        {
            get
            {
                return AppPreferencesService.BGMigrationStatus == BGMigrationStatus.InProgress;
            }
        }
        /// <summary>
        /// Whether should show Steps data data visualization
        /// no Steps data logged
        /// </summary>
        public bool CanShowStepsGraph
        {
            get
            {
                if (StepCountData is null)
                {
                    return false;
                }

                // A zero average step total hides the chart. For example, an average of 0 steps
                // over the selected days gives false.
                return !StepCountData.TotalStepsAvg.Equals(0);
            }
        }

        public bool ShowDataEmptyState
        {
            get
            {
                bool result = false;

                // When all three sources are still null, as before a first load finishes, the
                // result is false. Any mix of null and non-null sources is also false.
                if (BloodGlucoseLogData?.Average == null
                    && InsulinDoseLogData == null
                    && StepCountData == null)
                {
                    return result;
                }

                if (BloodGlucoseLogData?.Average != null
                    && InsulinDoseLogData != null
                    && StepCountData != null)
                {
                    // Empty only when every source is present and blank: a BG average of -1, no
                    // insulin entries and a zero step average.
                    result = (BloodGlucoseLogData.Average.Value).Equals(-1M) && !InsulinDoseLogData.Any() && StepCountData.TotalStepsAvg.Equals(0);
                }

                return result;
            }
        }

        #endregion
        public BDQuantity GraphicalBGAxisHigh { get; set; }

        public BDQuantity GraphicalBGMin { get; private set; }

        public BDQuantity GraphicalBGMax { get; private set; }

        public List<DateRange> DateRanges
        {
            get { return _dateRanges; }
            set { _dateRanges = value; }
        }

        public LogDataChangedMessage DataRemoved { get; set; }

        public List<IdmMedication> Medications
        {
            get { return _medications; }
            set
            {
                // Null becomes an empty list, so callers such as RefreshMedications may pass null
                // safely and lookups always find a list.
                if (value == null)
                {
                    _medications = new List<IdmMedication>();
                    return;
                }

                _medications = value;
            }
        }

        #region sperate data vis data for each chart
        /// <summary>
        /// Data for the blood glucose log area.
        /// </summary>
        public BloodGlucoseData BloodGlucoseLogData
        {
            get { return _bloodGlucoseLogData; }
            set { _bloodGlucoseLogData = value; }
        }

        /// <summary>
        /// Data for the insulin dose log area.
        /// </summary>
        public List<InsulinDoseData> InsulinDoseLogData
        {
            get { return _insulinDoseLogData; }
            set { _insulinDoseLogData = value; }
        }

        /// <summary>
        /// Data for the DailyLoggingData.
        /// </summary>
        public DailyLoggingData DailyLoggingData
        {
            get { return _dailyLoggingData; }
            set { _dailyLoggingData = value; }
        }

        /// <summary>
        /// Data for the StepCountData.
        /// </summary>
        public StepCountData StepCountData
        {
            get { return _stepCountData; }
            set { _stepCountData = value; }
        }

        /// <summary>
        /// Daily history of what happened in a certain day - from the summary data's perspective.
        /// </summary>
        public IList<DailyLoggingSummary> BloodGlucoseHistory
        {
            get { return _bloodGlucoseHistory; }
            set { _bloodGlucoseHistory = value; }
        }

        /// <summary>
        /// Daily history of what happened in a certain day - from the summary data's perspective.
        /// </summary>
        public IList<DailyInsulinLoggingSummary> InsulinHistory
        {
            get { return _insulinHistory; }
            set
            {
                // Null is replaced with an empty list, so GetSortedHistory and report building can
                // enumerate it without checking.
                if (value == null)
                {
                    _insulinHistory =
                        new List<DailyInsulinLoggingSummary>();
                    return;
                }

                _insulinHistory = value;
            }
        }

        /// <summary>
        /// A history of what happened and for which day. This is displayed in the list on 
        /// the page.
        /// </summary>
        public ObservableCollection<GroupedDoseEvent> GroupedInsulinHistory
        {
            get { return _groupedInsulinHistory; }

            set
            {
                _groupedInsulinHistory = value;
                // The whole collection is replaced rather than edited, so the change is raised to
                // make the list bind to the new instance. GetSortedHistory depends on this because
                // it builds a fresh collection each time.
                RaisePropertyChanged("GroupedInsulinHistory");
            }
        }

        public ObservableCollection<OverviewInsulinItem> OverviewInsulinList
        {
            get => _overviewInsulinList;
            set
            {
                _overviewInsulinList = value;
                // Replaced as a whole like GroupedInsulinHistory, so assigning a new collection
                // notifies bindings.
                RaisePropertyChanged("OverviewInsulinList");
            }
        }

        /// <summary>
        /// property that holds selected time span
        /// </summary>
        public DateRange SelectedDateRange
        {
            get { return _selectedDateRange; }
            set
            {
                // Null, or a range equal to the current one, returns without notifying or
                // reloading. Reassigning the same range therefore does not start a second load.
                if (value == null || value.Equals(_selectedDateRange))
                {
                    return;
                }

                _selectedDateRange = value;

                if (_selectedDateRange == null)
                {
                    return;
                }

                RaisePropertyChanged("SelectedDateRange");

                // The load runs in the background and failures are only logged. The setter returns
                // before the data arrives, so DataLoaded is what signals completion.
                GetLogDataForDateRange(value).ContinueWithExceptionLogging("Error updating log data on date range change");

                // On Android, month ranges are tracked as month number and year; for example,
                // month 3 gives "3/" followed by the year. Today and Last 7 Days on Android, and
                // every range on other platforms, send the display label.
                if (SystemInfoService.IsAndroidDevice())
                {
                    if (value.SpecialDateRange == DateRange.DateRangeType.Last7Days
                        || value.SpecialDateRange == DateRange.DateRangeType.Today)
                    {
                        this.analyticsService.TrackEventInBackground(
                        "My Data - Change Timeframe",
                        new Dictionary<string, string>()
                        {
                            { "Timeframe", value.Label }
                        });
                    }
                    else
                    {
                        this.analyticsService.TrackEventInBackground(
                        "My Data - Change Timeframe",
                        new Dictionary<string, string>()
                        {
                            { "Timeframe", $"{value.Month}/{value.Year}" }
                        });
                    }
                }
                else
                {
                    this.analyticsService.TrackEventInBackground(
                    "My Data - Change Timeframe",
                    new Dictionary<string, string>()
                    {
                            { "Timeframe", value.Label }
                    });
                }
            }
        }

        public double InsulinTotalUnits
        {
            get
            {
                // Sums TotalDoseAmount over the loaded entries. For example, two entries of 10 and
                // 5.5 units give 15.5. Null or empty data gives 0.
                if (this.InsulinDoseLogData?.Count > 0)
                {
                    double total = 0.0;

                    foreach (var unit in InsulinDoseLogData)
                    {
                        total += unit.TotalDoseAmount;
                    }

                    return total;
                }

                return 0.0;
            }
        }

        public double InsulinAverageUnits
        {
            get
            {
                // Divides the summed amount by the summed TotalDoses, not by the number of
                // entries. For example, amounts of 10 and 6 units with 2 doses each give 16 / 4 =
                // 4 units per dose.
                if (this.InsulinDoseLogData?.Count > 0)
                {
                    double total = 0.0;
                    double count = 0.0;

                    foreach (var unit in InsulinDoseLogData)
                    {
                        total += unit.TotalDoseAmount;
                        count += unit.TotalDoses;
                    }

                    return total / count;
                }

                return 0.0;
            }
        }

        #endregion
        #region GetLogDataForDateRange
        /// <summary>
        /// Both services are resolved from the container on every access rather than stored in a
        /// field.
        /// </summary>
        protected IActivityService ActivityService => IoCRegistry.Locate<IActivityService>();

        protected IDoseLoggingService DoseLoggingService => IoCRegistry.Locate<IDoseLoggingService>();

        public ExclusiveAsyncCommand<LogInfo> UpdateLogCommand { get; private set; }

        /// <summary>
        /// Both report commands receive the finished report stream and open the report screen with
        /// metadata for their format.
        /// </summary>
        public ExclusiveRelayCommand<MemoryStream> OnPatientDataReportCompleteCommand { get; private set; }

        public ExclusiveRelayCommand<MemoryStream> OnPatientDataCsvReportCompleteCommand { get; private set; }


        #region ViewModel Life Cycle Stuff

        /// <summary>
        /// Empty collections are created up front so list bindings have an instance before the
        /// first load. The commands wrap the handlers defined further down.
        /// </summary>
        public DataVisualizationViewModel()
        {
            DataLoaded = false;
            GroupedInsulinHistory = new ObservableCollection<GroupedDoseEvent>();
            OverviewInsulinList = new ObservableCollection<OverviewInsulinItem>();
            OnPatientDataReportCompleteCommand = new ExclusiveRelayCommand<MemoryStream>(OnPatientDataReportComplete);
            OnPatientDataCsvReportCompleteCommand = new ExclusiveRelayCommand<MemoryStream>(OnPatientDataCsvReportComplete);
            // UpdateLogCommand runs UpdateLog, which asks for confirmation and then deletes the
            // given history entry.
            UpdateLogCommand = new ExclusiveAsyncCommand<LogInfo>(async (LogInfo setting) => await UpdateLog(setting));
        }

        /// <summary>
        /// Resets loaded data to empty lists or null, so a later visit starts without the previous
        /// range's values. It then clears DataLoaded and removes the three repository listeners
        /// before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            this._bloodGlucoseHistory = new List<DailyLoggingSummary>();
            this._bloodGlucoseLogData = null;
            this._insulinDoseLogData = new List<InsulinDoseData>();
            this._insulinHistory = new List<DailyInsulinLoggingSummary>();
            this._groupedInsulinHistory = null;
            this._stepCountData = null;
            this.DataLoaded = false;
            this._reloadData = true;
            
            this.RepoService.RemoveDocumentChangeListener(this._glucoseChangeListener);
            this.RepoService.RemoveDocumentChangeListener(this._insulinChangeListener);
            this.RepoService.RemoveDocumentChangeListener(this._stepCountChangeListener);
            this._glucoseChangeListener = null;
            this._insulinChangeListener = null;
            this._stepCountChangeListener = null;
            base.Cleanup();
        }

        /// <summary>
        /// Chooses BGStatus from connectivity and the legacy-document cleanup state, then
        /// broadcasts it with the current progress in a MigrationMessage on every path that does
        /// not throw. It is async void and also used as the connectivity message callback, so
        /// exceptions are caught and logged here, since no caller can observe them.
        /// </summary>
        public async void UpdateBGMigrationStatus(ConnectivityChangeMessage _connectivity = null)
        {
            try
            {
                DashboardHomeViewModel dashboardVM = IoCRegistry.Locate<DashboardHomeViewModel>();

                // if there is no connectivity, Let's show Wi-Fi required
                if (!connectivity.IsConnected)
                {
                    BGStatus = MigrationStatusType.WifiNeeded;
                    IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage { Status = BGStatus, MigrationStatusInPercentage = bgEventDataService.BGMigrationProgress });
                    return;
                }

                // If Back ground migration is running, there is no need to update the Migration progress, So let's exit the function.
                if (!dashboardVM._initiateBGCleanupCommand.CanExecute(null))
                {
                    if (BGStatus != MigrationStatusType.OnGoing)
                    {
                        BGStatus = MigrationStatusType.OnGoing;
                    }
                    IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage { Status = BGStatus, MigrationStatusInPercentage = bgEventDataService.BGMigrationProgress });
                    return;
                }

                if (bgEventDataService.DoWeHaveLegacyDocs())
                {
                    // The remaining legacy document count decides between hiding the progress
                    // control and continuing the cleanup.
                    int legacyDocumentCount = await bgEventDataService.GetDocumentCountAsync();

                    // if there is none left to migrate, Let's hide the top progress control
                    if (legacyDocumentCount <= 0)
                    {
                        // No legacy documents are left, so the Default status is sent with the
                        // current progress in place of starting a cleanup.
                        BGStatus = MigrationStatusType.Default;
                        IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage { Status = BGStatus, MigrationStatusInPercentage = bgEventDataService.BGMigrationProgress });
                        return;
                    }

                    // Check if we are under the WIFI restriction, Let's verify whether we have a good wifi connection
                    else if (bgEventDataService.CanContinueCleanup()) // We can cleanup in non wifi zone
                    {
                        // When cleanup may continue on the current connection, the dashboard
                        // command starts only if it can still execute. The status becomes OnGoing
                        // in either case.
                        if (dashboardVM._initiateBGCleanupCommand.CanExecute(null))
                        {
                            dashboardVM._initiateBGCleanupCommand.Execute(null);
                        }

                        BGStatus = MigrationStatusType.OnGoing;
                    }
                    else // Wifi restriction is on and we don't have the wifi connection
                    {
                        BGStatus = MigrationStatusType.WifiNeeded;
                    }
                }
                else
                {
                    // With no legacy documents left, the status returns to Default and the cleanup
                    // is recorded as Done in app preferences before the broadcast below.
                    BGStatus = MigrationStatusType.Default;
                    await AppPreferencesService.UpdateBGMigrationStatusAsync(BGMigrationStatus.Done);
                }

                IoCRegistry.Locate<IMessageQueue>()?.Send(new MigrationMessage { Status = BGStatus, MigrationStatusInPercentage = bgEventDataService.BGMigrationProgress });

            }
            catch (Exception ex)
            {
                LogError("Error captured in Datavis UpdateBGMigrationStatus", ex);
            }
        }

        #endregion
        /// <summary>
        /// Repository callback for changed BG documents, ignored while any migration status other
        /// than Default is showing. If a changed entry's month is missing from DateRanges, the
        /// month list is rebuilt first. Otherwise only the glucose part of the selected range is
        /// reloaded.
        /// </summary>
        private void UpdateBloodGlucose(object sender, RepoQueryChangedEventArgs<BGEvents> glucoseEventArgs)
        {
            try
            {
                if (this.BGStatus != MigrationStatusType.Default)
                {
                    return;
                }

                string exceptionMessage;

                if (glucoseEventArgs.Results != null)
                {
                    exceptionMessage = "Error updating logged blood glucose";
                    if (glucoseEventArgs.Results != null &&
                        this.CheckUpdateDataRanges(glucoseEventArgs.Results.Where(x => x.Value != null && x.Value.TimeStamp.HasValue).Select(x => x.Value.TimeStamp.Value).ToList()))
                    {
                        // The continuation passes a null range, which GetLogDataForDateRange
                        // returns from at once. The data reload in this branch comes from
                        // PopulateDateRanges, which reloads the selected range when it is still
                        // listed.
                        this.PopulateDateRanges().ContinueWith((arg) => { RaisePropertyChanged("SelectedDateRange"); GetLogDataForDateRange(null, LogDataType.BLOOD_GLUCOSE).ContinueWithExceptionLogging(exceptionMessage); });                        
                    }
                    else
                    {
                        GetLogDataForDateRange(SelectedDateRange, LogDataType.BLOOD_GLUCOSE).ContinueWithExceptionLogging(exceptionMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("Error captured in Datavis UpdateBloodGlucose", ex);
            }
        }

        /// <summary>
        /// Repository callback for changed dose documents. It follows the same pattern as the
        /// glucose handler, but is not gated on the migration status and reloads only insulin data
        /// and medications when no new month appears.
        /// </summary>
        private void UpdateInsulinData(object sender, RepoQueryChangedEventArgs<DoseEvent> insulinEventArgs)
        {
            if (insulinEventArgs.Results != null)
            {
                string exceptionMessage = "Error updating logged insulin";

                // Like the blood glucose handler, only entries with a timestamp are considered.
                if (this.CheckUpdateDataRanges(insulinEventArgs.Results.Where(x => x.Value != null && x.Value.TimeStamp.HasValue).Select(x => x.Value.TimeStamp.Value).ToList()))
                {
                    this.PopulateDateRanges().ContinueWith((_) => { RaisePropertyChanged("SelectedDateRange"); GetLogDataForDateRange(null, LogDataType.INSULIN).ContinueWithExceptionLogging(exceptionMessage); });
                }
                else
                {
                    GetLogDataForDateRange(this.SelectedDateRange, LogDataType.INSULIN).ContinueWithExceptionLogging(exceptionMessage);
                }
            }
        }

        /// <summary>
        /// Repository callback for changed step documents. A new month rebuilds the month list;
        /// otherwise the logging summaries for the selected range are reloaded, since step
        /// statistics come from them.
        /// </summary>
        private void UpdateStepCountData(object sender, RepoQueryChangedEventArgs<StepCountEvent> stepCountEventArgs)
        {
            if (stepCountEventArgs.Results != null)
            {
                string exceptionMessage = "Error updating logged activity";

                if (stepCountEventArgs.Results != null &&
                    this.CheckUpdateDataRanges(stepCountEventArgs.Results.Where(x => x.Value != null && x.Value.TimeStamp.HasValue).Select(x => x.Value.TimeStamp.Value).ToList()))
                {
                    this.PopulateDateRanges().ContinueWith((_) => { RaisePropertyChanged("SelectedDateRange"); GetLogDataForDateRange(null, LogDataType.STEPS).ContinueWithExceptionLogging(exceptionMessage); });
                }
                else
                {
                    GetLogDataForDateRange(this.SelectedDateRange, LogDataType.STEPS).ContinueWithExceptionLogging(exceptionMessage);
                }
            }
        }

        /// <summary>
        /// Takes the distinct month numbers of the changed timestamps and returns true when any of
        /// them is not the Month of a listed range. For example, changes in months 5 and 6 against
        /// listed months 6 and 7 give true because 5 is missing. Null DateRanges or a thrown
        /// exception give false.
        /// </summary>
        private bool CheckUpdateDataRanges(List<DateTimeOffset> newDateList)
        {
            bool newDateRangesNeeded = false;

            try
            {
                if (this.DateRanges != null)
                {
                    IEnumerable<int> dateRanges = this.DateRanges.Select(x => x.Month);
                    newDateRangesNeeded = newDateList.Select(n => n.Month).Distinct().Except(dateRanges).Any();
                }
            }
            catch (Exception ex)
            {
                LogError("Error captured in Datavis CheckUpdateDataRanges", ex);
            }

            return newDateRangesNeeded;
        }

        /// <summary>
        /// Only a bool parameter is used; it sets IsDataLoggedinLast7Days.
        /// </summary>
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            if (parameters is bool)
            {
                this.IsDataLoggedinLast7Days = (bool)parameters;
            }
        }

        /// <summary>
        /// Order on appearing: register for connectivity changes, read the preferred BG unit,
        /// select Last 7 Days (which loads unless that range is already selected), refresh the
        /// migration status, rebuild the month list in the background, and then start listening for
        /// repository changes.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // setting up connectivity listener
            IoCRegistry.Locate<IMessageQueue>().Register<ConnectivityChangeMessage>(this, this.UpdateBGMigrationStatus);

            // The unit is read before the range is chosen, so the target band and axis top match
            // the unit that the load will use.
            UserPreferredBGUOM = AppPreferencesService.GetPreferredBgUnit();

            this.SelectedDateRange = new DateRange(DateRange.DateRangeType.Last7Days);

            this.UpdateBGMigrationStatus();

            Task.Run(async () => await PopulateDateRanges()).ContinueWithExceptionLogging("Unable to populate DateRanges");

            this.SetupChangeListeners();
        }

        /// <summary>
        /// For each data type, a missing or deactivated token is replaced by a new registration; a
        /// token that is merely paused is resumed instead.
        /// </summary>
        private void SetupChangeListeners()
        {
            if (this._glucoseChangeListener == null || this._glucoseChangeListener.IsDeactivated)
            {
                this._glucoseChangeListener = this.RepoService.AddDocumentChangeListener<BGEvents>(null, this.UpdateBloodGlucose);
            }
            else
            {
                _glucoseChangeListener.Resume();
            }

            if (this._insulinChangeListener == null || this._insulinChangeListener.IsDeactivated)
            {
                this._insulinChangeListener = this.RepoService.AddDocumentChangeListener<DoseEvent>(null, this.UpdateInsulinData);
            }
            else
            {
                _insulinChangeListener.Resume();
            }

            // Step changes are listened to only when steps are available, so
            // _stepCountChangeListener can stay null.
            if (IsStepsAvailable)
            {
                if (this._stepCountChangeListener == null || this._stepCountChangeListener.IsDeactivated)
                {
                    this._stepCountChangeListener = this.RepoService.AddDocumentChangeListener<StepCountEvent>(null, this.UpdateStepCountData);
                }
                else
                {
                    _stepCountChangeListener.Resume();
                }
            }
        }

        /// <summary>
        /// Pausing is null-safe for each token because the step listener may never have been
        /// created.
        /// </summary>
        private void PauseChangeListeners()
        {
            this._glucoseChangeListener?.Pause();
            this._insulinChangeListener?.Pause();
            this._stepCountChangeListener?.Pause();
        }

        public override void OnPageDisappearing()
        {
            // Listeners are paused and then removed from the repository, but the tokens are kept.
            // On return, SetupChangeListeners checks IsDeactivated to decide between resuming and
            // registering anew.
            this.PauseChangeListeners();
            this.RepoService.RemoveDocumentChangeListener(_glucoseChangeListener);
            this.RepoService.RemoveDocumentChangeListener(_insulinChangeListener);
            this.RepoService.RemoveDocumentChangeListener(_stepCountChangeListener);
            base.OnPageDisappearing();

            // After a deletion, the month list is rebuilt because the deleted entry may have been
            // the last one in its month. As elsewhere, the reload of data comes from
            // PopulateDateRanges itself, since the null range passed here returns at once.
            if (_isLogDeleted)
            {
                this.PopulateDateRanges().ContinueWith(_ => { GetLogDataForDateRange(null).ContinueWithExceptionLogging("Error initializing data vis model"); });

                _isLogDeleted = false;
            }

            // unregister when disappearing
            IoCRegistry.Locate<IMessageQueue>().Unregister<ConnectivityChangeMessage>(this);
        }
      
        /// <summary>
        /// Parse all of the data, depending on what the date range is, into the different variables.
        /// </summary>
        /// <param name="dateRange">The date range to filter on</param>
        /// <param name="dataUpdatedType">Indicate if it is an upsert for our change listener - they will define what they want updated</param>
        protected async Task GetLogDataForDateRange(DateRange dateRange, LogDataType? dataUpdatedType = null)
        {
            // The start time is taken only to log how long the load took in the finally block.
            DateTimeOffset getLogsStartTime = TimeProvider.CurrentDateTime;
            // A null range returns before the lock is taken, leaving all data and DataLoaded
            // untouched.
            if (dateRange == null)
            {
                return;
            }

            // Loads run one at a time in the order asked, so a reload of an earlier range that
            // ends late does not overwrite the data of the range chosen after it.
            await Lock();
            try
            {
                List<Task> tasksTodo = new List<Task>();

                Logging.Info("Refreshing All data vis data");

                // A full load, with no type given, clears all four chart values. A typed reload
                // clears only what that type feeds: BG clears glucose and daily logging data,
                // insulin clears dose data, and steps clears step data.
                if (dataUpdatedType == null)
                {
                    Set(() => BloodGlucoseLogData, ref _bloodGlucoseLogData, null);
                    Set(() => InsulinDoseLogData, ref _insulinDoseLogData, null);

                    Set(() => DailyLoggingData, ref _dailyLoggingData, null);
                    Set(() => StepCountData, ref _stepCountData, null);
                }
                else
                {
                    switch (dataUpdatedType)
                    {
                        case LogDataType.BLOOD_GLUCOSE:
                            Set(() => BloodGlucoseLogData, ref _bloodGlucoseLogData, null);
                            Set(() => DailyLoggingData, ref _dailyLoggingData, null);
                            break;
                        case LogDataType.INSULIN:
                            Set(() => InsulinDoseLogData, ref _insulinDoseLogData, null);
                            break;
                        case LogDataType.STEPS:
                            Set(() => StepCountData, ref _stepCountData, null);
                            break;
                    }

                }

                DateTime start;
                DateTime end;
                switch (dateRange.SpecialDateRange)
                {
                    case DateRange.DateRangeType.Today:
                        DateTimeOffset now = DateTimeOffset.Now;
                        // Today spans local midnight to 23:59:59 of the current day.
                        start = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                        end = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                        break;
                    case DateRange.DateRangeType.Last7Days:
                        // Seven calendar days ending today. For example, on the 10th of a month
                        // the window runs from the 4th at 00:00:00 to the 10th at 23:59:59.
                        var date = DateTimeOffset.Now.Date;
                        start = date.AddDays(-6);
                        start = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
                        end = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
                        break;
                    // A custom range runs to its To day's last second, as the report asks for it.
                    case DateRange.DateRangeType.Custom:
                        start = dateRange.StartDateTime.DateTime;
                        // The To day is truncated to its date, then moved forward one day and back
                        // one second, which lands on 23:59:59 of that day.
                        end = dateRange.EndDateTime.DateTime.Date.AddDays(1).AddSeconds(-1);
                        break;
                    default:
                        // Month ranges cover the whole month. For example, month 2 of a leap year
                        // ends on day 29 at 23:59:59.
                        start = new DateTime(dateRange.Year, dateRange.Month, 1, 0, 0, 0);
                        end = new DateTime(dateRange.Year, dateRange.Month, DateTime.DaysInMonth(dateRange.Year, dateRange.Month), 23, 59, 59);
                        break;
                }

                if (dataUpdatedType == null)
                {
                    // Medications load alongside the insulin history because GetSortedHistory
                    // names insulin rows by looking up their medication id in Medications.
                    tasksTodo.Add(RefreshMedications());                    

                    tasksTodo.Add(RefreshLoggingSummaryData(start, end));

                    tasksTodo.Add(RefreshInsulinDoseLogData(start, end));
                }
                else if (dataUpdatedType != null)
                {
                    switch (dataUpdatedType)
                    {
                        case LogDataType.BLOOD_GLUCOSE:
                        case LogDataType.STEPS:
                            // BG and step changes both come from the logging summaries, so they
                            // share a single loader.
                            tasksTodo.Add(RefreshLoggingSummaryData(start, end));
                            break;
                        case LogDataType.INSULIN:
                            tasksTodo.Add(RefreshMedications());                            

                            tasksTodo.Add(RefreshInsulinDoseLogData(start, end));
                            break;
                    }
                }

                // All loaders finish before the history is regrouped, so the list reflects every
                // source refreshed in this pass.
                await Task.WhenAll(tasksTodo);

                GetSortedHistory();
            }
            finally
            {
                // Whether loading succeeded or threw, null glucose, daily logging and insulin
                // values are replaced with empty objects, so chart flags and bindings see empty
                // data instead of null. StepCountData gets no default and may stay null.
                if (BloodGlucoseLogData == null)
                {
                    Set(() => BloodGlucoseLogData, ref _bloodGlucoseLogData, new BloodGlucoseData(null, null));
                }

                if (DailyLoggingData == null)
                {
                    Set(() => DailyLoggingData, ref _dailyLoggingData, new DailyLoggingData());
                }

                if (InsulinDoseLogData == null)
                {
                    Set(() => InsulinDoseLogData, ref _insulinDoseLogData, new List<InsulinDoseData>());
                }

                long getLogsTotalTime = TimeProvider.CurrentDateTime.ToUnixTimeMilliseconds() - getLogsStartTime.ToUnixTimeMilliseconds();
                Logging.Info($"It took {getLogsTotalTime}");

                // DataLoaded is raised on every completed pass, and the lock is released in
                // finally so that a failing load does not block later loads.
                DataLoaded = true;
                RaisePropertyChanged("DataLoaded");
                ReleaseLock();
            }
        }

        /// <summary>
        /// Rebuilds the grouped history list from the stored insulin and BG summaries; it does not
        /// query anything itself, so the Refresh methods must run first.
        /// </summary>
        protected void GetSortedHistory()
        {
            Logging.Info("Refreshing sorted history");
            // create a temp list that we can dump all the logging items into - only for dose/insulin history list view
            List<LogInfo> tempList = new List<LogInfo>();

            // Insulin rows are added only when insulin logging is enabled and step rows only when
            // steps are available; BG rows are always added.
            if (this.InsulinHistory != null && this.IsInsulinLogEnabled)
            {
                // go through all historical insulin entries
                foreach (var dailyInsulinLoggingSummary in this.InsulinHistory)
                {
                    tempList.AddRange(this.GetDoseEventLog(dailyInsulinLoggingSummary.DoseEvents));
                }
            }

            // and go through all BG "snapshot" entries
            if (this.BloodGlucoseHistory != null)
            {
                foreach (var dailyLoggingSummary in this.BloodGlucoseHistory)
                {
                    tempList.AddRange(this.GetDoseEventLog(dailyLoggingSummary.BloodGlucoseLoggingEntries));

                    if (IsStepsAvailable)
                    {
                        tempList.AddRange(this.GetDoseEventLog(dailyLoggingSummary.StepCountEntries));
                    }
                }
            }

            // and now, group by the DATE of the dose event
            IEnumerable<GroupedDoseEvent> doseEventGroup = tempList
                .GroupBy(item => item.TimeStamp.Value.Date)
                .OrderByDescending(sourcegroup => sourcegroup.Key).Select(sourcegroup => new GroupedDoseEvent(sourcegroup.Key, sourcegroup.OrderByDescending(y => y.TimeStamp).OrderBy(x => x.Type)));

            // Days are listed newest first. Inside a day, the later OrderBy on Type decides the
            // order, and because that sort is stable, rows of one type stay newest first. Every
            // row needs a timestamp, since grouping reads TimeStamp.Value.
            GroupedInsulinHistory = new BDObservableCollection<GroupedDoseEvent>(doseEventGroup);

            foreach (var (Item, LogItem) in GroupedInsulinHistory.SelectMany(Item => Item, (Item, LogItem) => (Item, LogItem)))
            {
                // Each row shows a separator except the last row of its day's group, compared by
                // reference.
                LogItem.IsSeperatorVisible = Item[Item.Count - 1] != LogItem;
            }

            // Only insulin rows whose dose event has a site other than Unspecified are marked as
            // having injection site data.
            foreach (var logitem in GroupedInsulinHistory.SelectMany(item => item, (item, logitem) => new { item, logitem }).Where(a => a.logitem.DoseEvent != null && a.logitem.DoseEvent.Site != InjectionSite.InjectionSites.Unspecified).Select(a => a.logitem))
            {
                logitem.IsInjectionSitesAvailable = true;
            }
        }

        /// <summary>
        /// Turns each reading into a list row. Dosage holds the reading value and Units the
        /// reading's own unit. LogType is the BG resource string that UpdateLog and DeleteLog later
        /// compare against.
        /// </summary>
        public List<LogInfo> GetDoseEventLog(IEnumerable<BloodGlucoseLogEntry> bloodGlucoseLogEntries)
        {
            var dataList = new List<LogInfo>();

            foreach (var item in bloodGlucoseLogEntries)
            {
                dataList.Add(new LogInfo
                {
                    TimeStamp = item.DateTime,
                    Dosage = item.Quantity.Value,
                    BloodGlucoseLogEntry = item,
                    LogType = AppResources.LogDataBloodSugar,
                    Type = LogDataType.BLOOD_GLUCOSE,
                    Units = item.Quantity.TheUnit().ToString()
                });
            }

            return dataList;
        }

        /// <summary>
        /// LogType is the translated name of the medication with a matching id, or null when
        /// Medications has no such entry, so medications must be loaded first. Because this LogType
        /// is a medication name, UpdateLog and DeleteLog handle these rows in their final insulin
        /// branch.
        /// </summary>
        public List<LogInfo> GetDoseEventLog(IList<IDoseEvent> DoseEvents)
        {
            var dataList = new List<LogInfo>();

            foreach (IDoseEvent doseEvent in DoseEvents)
            {
                dataList.Add(new LogInfo
                {
                    TimeStamp = doseEvent.TimeStamp,
                    Dosage = doseEvent.Dosage.Value,
                    DoseEvent = doseEvent,
                    Type = LogDataType.INSULIN,
                    Units = AppResources.LogDataInsulinUnit,
                    LogType = Medications.FirstOrDefault(x => x.Id.Equals(doseEvent.MedicationId))?.TranslateName()
                });
            }

            return dataList;
        }

        /// <summary>
        /// Step rows carry the count as Dosage and use the Steps resource string as LogType, which
        /// UpdateLog and DeleteLog match to pick the step branch.
        /// </summary>
        public List<LogInfo> GetDoseEventLog(IEnumerable<StepCountEntry> DoseEvents)
        {
            var dataList = new List<LogInfo>();

            foreach (var item in DoseEvents)
            {
                dataList.Add(new LogInfo
                {
                    TimeStamp = item.DateTime,
                    Dosage = item.StepCount,
                    StepCountEntry = item,
                    LogType = AppResources.Steps,
                    Type = LogDataType.STEPS,
                    Units = AppResources.StepsUnit
                });
            }

            return dataList;
        }

        /// <summary>
        /// Loads per-day summaries and raw dose events for the window in one call. It stores the
        /// summaries for the history list and computes chart statistics from the raw events. Errors
        /// are logged and swallowed, leaving earlier values in place; when called from
        /// GetLogDataForDateRange, its finally block then supplies an empty dose list.
        /// </summary>
        protected async Task RefreshInsulinDoseLogData(DateTimeOffset startAll, DateTimeOffset endAll)
        {
            try
            {
                (IList<DailyInsulinLoggingSummary> LoggingSummaries, List<IDoseEvent> DoseEvents) dataset = await DoseLoggingService.GetInsulinHistory(startAll, endAll);

                IList<DailyInsulinLoggingSummary> insulinHistory = dataset.LoggingSummaries;
                List<IDoseEvent> doseEvents = dataset.DoseEvents;

                Set(() => InsulinHistory, ref _insulinHistory, insulinHistory);
                List<InsulinDoseData> insulinDoseData = await InsulinDoseData.CalculateStatsData(doseEvents);
                Set(() => InsulinDoseLogData, ref _insulinDoseLogData, insulinDoseData);
            }
            catch (Exception ex)
            {
                LogError("Error refreshing insulin og data", ex);
            }
        }

        /// <summary>
        /// One summary query feeds four outputs: BG statistics against the current target band, the
        /// raw summaries for the history list, daily logging averages and step statistics. A null
        /// result returns early and leaves all four as they were.
        /// </summary>
        protected async Task RefreshLoggingSummaryData(DateTime start, DateTime end)
        {
            // Get the user's preferred unit of measure for blood glucose.
            Logging.Info("Refreshing Logging Summary Data");
            // Assigning through the property also refreshes the target band and axis top before
            // the statistics below read the target band.
            UserPreferredBGUOM = AppPreferencesService.GetPreferredBgUnit();

            // Load the logging summaries between the two dates that were passed in.
            IList<DailyLoggingSummary> loggingSummaries =
                await PersonalDataService.GetFullSummaryRange(start, end, UserPreferredBGUOM);

            if (loggingSummaries == null)
            {
                return;
            }

            // Calculate the blood glucose data for the date range.
            BloodGlucoseLogData = BloodGlucoseData.CalculateStatsData(
                loggingSummaries,
                UserPreferredBGUOM, 
                AppPreferencesService.TargetBgRangeLow(UserPreferredBGUOM), 
                AppPreferencesService.TargetBgRangeHigh(UserPreferredBGUOM));
            RaisePropertyChanged("BloodGlucoseLogData");

            BloodGlucoseHistory = loggingSummaries;
            
            RaisePropertyChanged("BloodGlucoseHistory");

            // Calculate the daily logging data for the date range.
            DailyLoggingData = DailyLoggingData.CalculateDailyLoggingAverages(loggingSummaries);
            RaisePropertyChanged("DailyLoggingData");

            // Calculate the step count data for the date range.
            StepCountData = StepCountData.GetData(loggingSummaries, SelectedDateRange);
            RaisePropertyChanged("StepCountData");
        }

        /// <summary>
        /// Loads the medication list sorted by translated name. A null result yields an empty list,
        /// and assigning through Set notifies bindings.
        /// </summary>
        public async Task RefreshMedications()
        {
            Logging.Info("Refreshing Medications");
            var tempMeds = new List<IdmMedication>();

            var docs = await DoseLoggingService.GetMedicationList();

            if (docs != null)
            {
                tempMeds = docs.OrderBy(o => o.TranslateName()).ToList();
            }

            Set(() => Medications, ref _medications, tempMeds);
        }

        /// <summary>
        /// Builds the range picker list from every month that holds a dose event or a logged
        /// summary since the fixed start. Today and Last 7 Days are placed in front, and the
        /// current selection is reloaded or a default is chosen.
        /// </summary>
        private async Task PopulateDateRanges()
        {
            try
            {
                Logging.Info("Refreshing date range");
                var dateRanges = new List<DateRange>();

                DateTimeOffset end = TimeProvider.CurrentDateTime;
                // The upper bound is the last second of the current month, built with a zero
                // offset.
                end = new DateTimeOffset(end.Year, end.Month, DateTime.DaysInMonth(end.Year, end.Month), 23, 59, 59, new TimeSpan());

                // always going to show data from 2018
                DateTimeOffset start = new DateTimeOffset(2018, 1, 1, 0, 1, 1, new TimeSpan());

                List<IDoseEvent> doseEvents = null;
                IList<DailyLoggingSummary> loggingSummaries = null;
                // Both histories load in parallel. ConfigureAwait(false) means the rest of this
                // method may continue away from the calling context, including the notifications
                // raised below.
                await Task.WhenAll(new List<Task>
                {
                    Task.Run(async () => doseEvents = await this.DoseLoggingService.GetDoseHistory(start, end)),
                    Task.Run(async () => loggingSummaries = await this.PersonalDataService.GetFullSummaryRange(start.DateTime, end.DateTime, UserPreferredBGUOM))

                }).ConfigureAwait(false);

                if (doseEvents != null)
                {
                    // Each dose event with a timestamp, and each summary with any BG, logging or
                    // step entry, contributes the month range built from its date through
                    // AddDateRangeToList.
                    foreach (var doseEvent in doseEvents)
                    {
                        if (doseEvent.TimeStamp != null)
                        {
                            DateRange.AddDateRangeToList(new DateRange((DateTimeOffset)doseEvent.TimeStamp), dateRanges);
                        }
                    }
                }

                if (loggingSummaries != null)
                {
                    foreach (var loggingSummary in loggingSummaries)
                    {
                        if ((loggingSummary.BloodGlucoseLoggingEntries != null && loggingSummary.BloodGlucoseLoggingEntries.Any())
                            || (loggingSummary.LoggingEntries != null && loggingSummary.LoggingEntries.Any())
                            || (loggingSummary.StepCountEntries != null && loggingSummary.StepCountEntries.Any()))
                        {
                            DateRange.AddDateRangeToList(new DateRange(loggingSummary.DateTime), dateRanges);
                        }
                    }
                }

                // sort all date ranges by index date
                dateRanges.Sort();

                // only take the 48 most recent months of data for the data range
                if (dateRanges.Count > 48)
                {
                    dateRanges = dateRanges.GetRange(0, 48);
                }

                // Today ends up at index 0 and Last 7 Days at index 1, ahead of the month ranges.
                dateRanges.Insert(0, new DateRange(DateRange.DateRangeType.Last7Days));

                dateRanges.Insert(0, new DateRange(DateRange.DateRangeType.Today));

                // When the current selection matches a listed range, it is reloaded in full. A
                // selection that matches nothing is left as it is, with no reload.
                if (SelectedDateRange != null)
                {
                    foreach (var date in dateRanges)
                    {
                        if (this.SelectedDateRange.Equals(date))
                        {
                            RaisePropertyChanged("SelectedDateRange");
                            GetLogDataForDateRange(this.SelectedDateRange).ContinueWithExceptionLogging("Error updating log data on date range change");
                            break;
                        }
                    }
                }
                else if (dateRanges.Count > 1)
                {
                    // With no selection, index 1, Last 7 Days, is chosen through the setter, which
                    // starts its own load.
                    this.SelectedDateRange = dateRanges[1];
                }

                // DateRanges is replaced only after the selection is handled, and both changes are
                // raised so that bindings refresh the list and the selection.
                this.DateRanges = dateRanges;

                RaisePropertyChanged("DateRanges");
                RaisePropertyChanged("SelectedDateRange");
            }
            catch (Exception ex)
            {
                // On failure the error is logged and uploaded, and DateRanges keeps its previous
                // list.
                Logging.LogExceptionAndUploadToRaygun("Error loading date ranges", ex);
            }
        }
        #region export data 

        /// <summary>
        /// Wraps the finished CSV stream with a display name built from a translated template and
        /// the current date and time, then opens the report screen with that metadata.
        /// </summary>
        public void OnPatientDataCsvReportComplete(MemoryStream csv)
        {
            DateTimeOffset now = TimeProvider.CurrentDateTime;
            var metadata = new NewReportData
            {
                Stream = csv,
                DisplayName = BundleResourceManager.Translate("PDRCSVMetadataDisplayName", BundleResourceManager.TranslateDate(now), BundleResourceManager.TranslateTime(now)),
                ReportType = PatientDataReport.PatientDataReportType.PersonalDataReportCsv
            };
            this.navigationService.NavigateTo<DataReportViewModel>(metadata, true);
        }

        /// <summary>
        /// Same as the CSV handler, but with the PDF template and report type.
        /// </summary>
        public void OnPatientDataReportComplete(MemoryStream pdf)
        {
            DateTimeOffset now = TimeProvider.CurrentDateTime;
            var metadata = new NewReportData
            {
                Stream = pdf,
                DisplayName = BundleResourceManager.Translate("PDRPDFMetadataDisplayName", BundleResourceManager.TranslateDate(now), BundleResourceManager.TranslateTime(now)),
                ReportType = PatientDataReport.PatientDataReportType.PersonalDataReportPdf
            };
            this.navigationService.NavigateTo<DataReportViewModel>(metadata, true);
        }
        #endregion
        #region update log and delete log functions for different log data type

        /// <summary>
        /// Builds a delete confirmation that matches the entry's kind and tracks that it was shown.
        /// On confirm, it deletes the entry, reloads the affected data for the selected range,
        /// regroups the history and flags the deletion for OnPageDisappearing. The kind is found by
        /// comparing LogType with the BG and Steps resource strings; anything else is treated as
        /// insulin.
        /// </summary>
        private async Task UpdateLog(LogInfo doseEvent)
        {
            if (doseEvent != null)
            {
                string alertTitle = string.Empty;
                string alertMessage = string.Empty;
                string confirmAnalyticEvent = string.Empty;
                string cancelAnalyticEvent = string.Empty;

                if (doseEvent.LogType == AppResources.LogDataBloodSugar)
                {
                    alertTitle = AppResources.DeleteBgAlertTitle;
                    alertMessage = string.Format(AppResources.DeleteBgAlertMessage, doseEvent.BloodGlucoseLogEntry.Quantity.ToString(), doseEvent.LogType, doseEvent.TimeStamp.Value.DateTime, string.Empty);
                    analyticsService.TrackEventInBackground("BG Log - Show Delete Confirmation", null);
                    confirmAnalyticEvent = "BG Log - Confirm Delete";
                    cancelAnalyticEvent = "BG Log - Confirm Cancel Delete";
                }
                else if (doseEvent.LogType == AppResources.Steps)
                {
                    alertTitle = AppResources.DeleteStepsAlertTitle;
                    // A step row with per-entry log data shows its full timestamp in the message;
                    // otherwise only the short date is shown.
                    alertMessage = doseEvent.StepCountEntry.LogEntries != null ?
                        string.Format(AppResources.DeleteStepsAlertMessage, doseEvent.Dosage, doseEvent.LogType, doseEvent.TimeStamp.Value.DateTime, string.Empty) :
                        string.Format(AppResources.DeleteStepsAlertMessage, doseEvent.Dosage, doseEvent.LogType, doseEvent.TimeStamp.Value.DateTime.Date.ToString("d"), string.Empty);
                    analyticsService.TrackEventInBackground("Steps Log - Show Delete Confirmation", null);
                    confirmAnalyticEvent = "Steps Log - Confirm Delete";
                    cancelAnalyticEvent = "Steps Log - Confirm Cancel Delete";
                }
                else
                {
                    alertTitle = AppResources.DeleteInsulinAlertTitle;
                    alertMessage = string.Format(AppResources.DeleteInsulinAlertMessage, doseEvent.Dosage, doseEvent.LogType, doseEvent.TimeStamp.Value.DateTime, string.Empty);
                    analyticsService.TrackEventInBackground("Dosing Log - Show Delete Confirmation", null);
                    confirmAnalyticEvent = "Dosing Log - Confirm Delete";
                    cancelAnalyticEvent = "Dosing Log - Confirm Cancel Delete";
                }

                var dialogAlertConfig = new AlertEventArgs
                {
                    Title = alertTitle,
                    Message = alertMessage,
                    AlertType = AlertEventType.Other,
                    Buttons = new List<AlertButtonConfig>()
                    {
                        new AlertButtonConfig(AlertButtonType.Confirm, BundleResourceManager.Translate("DeleteBgButtonLabel"), null),
                        new AlertButtonConfig(AlertButtonType.Cancel, BundleResourceManager.Translate("CancelLbl"), null),
                    },
                };

                // Only a Confirm button deletes; a null result counts as a cancel and is tracked
                // as one.
                var buttonConfigForAlert = await notificationService.AlertAsync(dialogAlertConfig);

                // DELETE
                if (buttonConfigForAlert?.ButtonType == AlertButtonType.Confirm)
                {
                    analyticsService.TrackEventInBackground(confirmAnalyticEvent);

                    await DeleteLog(doseEvent);

                    // BG and step deletions reload the logging summaries. Insulin deletions reload
                    // dose data, matched by Type rather than by LogType.
                    if (doseEvent.LogType == AppResources.LogDataBloodSugar || doseEvent.LogType == AppResources.Steps)
                    {
                        await RefreshLoggingSummaryData(this.SelectedDateRange.Start.DateTime, this.SelectedDateRange.End.DateTime);
                    }

                    if (doseEvent.Type == LogDataType.INSULIN)
                    {
                        await RefreshInsulinDoseLogData(this.SelectedDateRange.Start.DateTime, this.SelectedDateRange.End.DateTime);
                    }

                    // The history is regrouped from the freshly loaded summaries. The month list
                    // is rebuilt later, when the page disappears.
                    GetSortedHistory();
                    _isLogDeleted = true;

                }
                else
                {
                    analyticsService.TrackEventInBackground(cancelAnalyticEvent);
                }
            }

            return;
        }

        /// <summary>
        /// Dispatches on the same LogType strings as UpdateLog. BG deletion passes the entry id and
        /// its time, steps delete by id, and everything else goes to the insulin service as a
        /// DoseEvent.
        /// </summary>
        private Task<bool> DeleteLog(LogInfo doseEvent)
        {
            if (doseEvent.LogType == AppResources.LogDataBloodSugar)
            {
                return BGEventDataService.DeleteAsync(doseEvent.BloodGlucoseLogEntry.Id, doseEvent.BloodGlucoseLogEntry.DateTime);
            }

            if (doseEvent.LogType == AppResources.Steps)
            {
                return ActivityService.DeleteSteps(doseEvent.StepCountEntry.Id);
            }

            return DoseLoggingService.DeleteInjection(doseEvent.DoseEvent as DoseEvent);
        }
        #endregion

        /// <summary>
        /// Assembles report data mostly from what the view already holds for SelectedDateRange,
        /// loading insulin data or medications only when they are missing. It adds the user's
        /// nickname, a display count for one configured insight item and a count of readings above
        /// 180 mg/dL.
        /// </summary>
        public virtual async Task<PatientReportData> GeneratePatientReportData()
        {
            Logging.Info("Generating Patient Report data");
            // The start date used to query saved data.
            DateTimeOffset start = SelectedDateRange.Start;

            // The end date used to query saved data.
            DateTimeOffset end = SelectedDateRange.End;

            var patientReportData = new PatientReportData();

            IdmUser user = await this.UserProfileService.GetUserDoc(); 
            patientReportData.UserName = user.NickName;
            
            // Format the range to display on the report.
            patientReportData.DateRange = SelectedDateRange;

            // Use the data from this view's bg data logs.
            patientReportData.BloodGlucoseData = BloodGlucoseLogData;

            // A negative average is replaced by zero in the same unit. The object is the same one
            // the view holds, so the view's BloodGlucoseLogData sees the change too.
            if (patientReportData.BloodGlucoseData.Average.Value < 0M)
            {
                patientReportData.BloodGlucoseData.Average = new BDQuantity(0, UnitOfMeasure.GetUnit(BloodGlucoseLogData.Average.Unit));
            }

            if (InsulinDoseLogData == null)
            {
                await RefreshInsulinDoseLogData(start.DateTime, end.DateTime);
            }

            // use the data from this view's insulin data logs
            patientReportData.InsulinDoseData = InsulinDoseLogData == null ? new List<InsulinDoseData>() : new List<InsulinDoseData>(InsulinDoseLogData);
            // The reverse applies to a copy, so the view's own InsulinDoseLogData keeps its order.
            patientReportData.InsulinDoseData.Reverse(); // This will display the dates in chronological order.

            patientReportData.InsightData = new InsightData();

            // The insight id comes from app configuration, and its display count is taken over the
            // same start and end as the report.
            patientReportData.InsightData.Id = this.ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-insight-one-bg-high");

            patientReportData.InsightData.DisplayedCount = await this.ContentSelectorService.GetContentItemDisplayedCountForTimeRange(patientReportData.InsightData.Id, start, end);

            // get the insulin history, which, as a property of this class, should be populated by this point
            patientReportData.InsulinHistoryData = InsulinHistory;

            // get the BG history, which, as a property of this class, should be populated by this point
            patientReportData.BGHistoryData = BloodGlucoseHistory;

            //Load medication data, as sometimes the data is null
            if (Medications == null || Medications.Count == 0)
            {
                await RefreshMedications();
            }

            patientReportData.MedicationsData = Medications;

            // count the number of times bg has been above hi 180 mg/dl 
            foreach (DailyLoggingSummary x in BloodGlucoseHistory)
            {
                // Each reading in every day's entries is compared with a fixed 180 mg/dL quantity.
                // For example, a day with readings of 200, 150 and 181 mg/dL adds 2 to the count.
                foreach (BloodGlucoseLogEntry bg in x.BloodGlucoseLoggingEntries)
                {
                    BDQuantity qty180hi = new BDQuantity(180, UnitOfMeasure.MilligramsPerDeciliter);
                    if (bg.Quantity > qty180hi)
                    {
                        patientReportData.BgAbove180++;
                    }
                }
            }
            return patientReportData;
        }

        #endregion
    }
}
