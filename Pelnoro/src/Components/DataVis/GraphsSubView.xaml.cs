/*
 * Shows three data-visualization panels (blood glucose, insulin and activity), each with a chart
 * and value and subtext labels, fed from the bound view model. View-model property changes are
 * marshalled to the main thread, where the matching labels are refreshed, graphs are rebuilt and
 * each panel's visibility is recomputed. Building a graph is deferred while the view is not shown:
 * the Setup*Graph methods set a queued flag, and OnAppearing replays those flags. Migration
 * progress arrives through the message queue and through the view model, and both paths feed the
 * same status update on the cleanup layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Model.DataVis;
using SkiaSharp.Views.Forms;
using System.Globalization;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.Docstore.Models;

namespace Pelnoro.Components.DataVis
{
    /// <summary>
    /// This view displays the graphs in the data viesualization
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GraphsSubView : SubViewBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Pelnoro.Components.DataVis.GraphsSubView"/> class.
        /// </summary>
        public GraphsSubView()
        {
            InitializeComponent();
            // Subscribes this view to MigrationMessage so that progress pushed elsewhere reaches
            // UpdateMigrationProgress for as long as the registration lasts.
            IoCRegistry.Locate<IMessageQueue>().Register<MigrationMessage>(this, UpdateMigrationProgress);
        }

        #endregion

        #region Standard Methods

        /// <summary>
        /// Marks the view as visible and sets up any queued graphs
        /// </summary>
        public void OnAppearing()
        {
            // Set before replaying the queues, because each Setup*Graph call checks this flag; if
            // it were still false, the call would just queue itself again and no graph would be
            // built.
            _hasAppeared = true;
            if (_setupBGGraphQueued)
            {
                // The flag is cleared before the call, so a rebuild that throws does not leave the
                // graph queued for the next appearance.
                _setupBGGraphQueued = false;
                SetupBgGraph();
            }
            if (_setupInsulinGraphQueued)
            {
                _setupInsulinGraphQueued = false;
                SetupInsulinGraph();
            }
            if (_setupActivityGraphQueued)
            {
                _setupActivityGraphQueued = false;
                SetupActivityGraph();
            }
        }

        /// <summary>
        /// Marks the view as no longer visible
        /// </summary>
        public void OnDisappearing()
        {
            // Only stops new graph builds; charts already added stay in their layouts, and later
            // changes will be queued until OnAppearing runs again.
            _hasAppeared = false;
        }

        protected void UpdateMigrationProgress(MigrationMessage message)
        {
            // Passes the status, the percentage and the in-progress flag straight to the cleanup
            // layout, which renders them.
            bgCleanupLayout.UpdateStatus(message.Status, message.MigrationStatusInPercentage, message.IsFhiMigrationInProgess);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handle the view model property changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property-change events can be raised from any thread, and the handler touches
            // controls, so the whole switch runs on the UI thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                switch (e.PropertyName)
                {
                    // New glucose history rebuilds both the glucose and the activity charts, and
                    // only once the view model reports it is ready.
                    case "BloodGlucoseHistory":
                        if (ViewModel.IsReady)
                        {
                            SetupBgGraph();
                            SetupActivityGraph();
                        }
                        // A panel is shown only when its layout is enabled and it has data; this
                        // rule is used again for each data type below and in OnViewModelAdded.
                        bgParentLayout.IsVisible = IsBGGraphLayoutVisible() && !IsBGDataEmpty();
                        bgCleanupParentLayout.IsVisible = ViewModel.IsBGCleanupInProgress;
                        if (bgCleanupParentLayout.IsVisible)
                        {
                            // Builds a message from the view model's status and the data service's
                            // progress so that the cleanup layout shows the current state at once,
                            // rather than waiting for the next queued message.
                            UpdateMigrationProgress(new MigrationMessage { Status = ViewModel.BGStatus, MigrationStatusInPercentage = IoCRegistry.Locate<IBGEventDataService>().BGMigrationProgress });
                        }
                        break;
                    case "BloodGlucoseLogData":
                        // The labels are refreshed only for non-null log data, but visibility is
                        // recomputed either way.
                        if (ViewModel.BloodGlucoseLogData != null)
                        {
                            SetupBgLabels();
                        }
                        bgParentLayout.IsVisible = IsBGGraphLayoutVisible() && !IsBGDataEmpty();
                        bgCleanupParentLayout.IsVisible = ViewModel.IsBGCleanupInProgress;
                        if (bgCleanupParentLayout.IsVisible)
                        {
                            UpdateMigrationProgress(new MigrationMessage { Status = ViewModel.BGStatus, MigrationStatusInPercentage = IoCRegistry.Locate<IBGEventDataService>().BGMigrationProgress });
                        }
                        break;
                    case "InsulinHistory":
                        // The insulin chart is rebuilt only when the view model is ready;
                        // otherwise only the panel's visibility changes.
                        if (ViewModel.IsReady)
                        {
                            SetupInsulinGraph();
                        }
                        insulinParentLayout.IsVisible = IsInsulinGraphLayoutVisible() && !IsInsulinDataEmpty();

                        break;
                    case "InsulinDoseLogData":
                        if (ViewModel.InsulinDoseLogData != null)
                        {
                            SetupInsulinLabels();
                        }
                        insulinParentLayout.IsVisible = IsInsulinGraphLayoutVisible() && !IsInsulinDataEmpty();

                        break;
                    case "StepCountData":
                        // Step data changes only the labels here; the activity chart is rebuilt
                        // through the glucose-history case instead.
                        if (ViewModel.StepCountData != null)
                        {
                            SetupActivityLabels();
                        }
                        activityParentLayout.IsVisible = IsStepsGraphLayoutVisible() && !IsActivityDataEmpty();
                        break;
                }
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets up bg labels
        /// </summary>
        protected void SetupBgLabels()
        {
            try
            {
                // The culture is read before the null checks and is used only to format the value
                // and the units of the latest reading.
                ILocalize xLocalize = IoCRegistry.Locate<ILocalize>();
                CultureInfo culture = xLocalize.GetCurrentCultureInfo();
                if (ViewModel == null) return;
                if (ViewModel.BloodGlucoseLogData == null) return;
                DateTimeOffset? date = ViewModel?.BloodGlucoseLogData?.MostRecentDate;
                BDQuantity value = ViewModel?.BloodGlucoseLogData?.MostRecentValue;
                // A missing date is logged through the assert and then handled below by clearing
                // the subtext, not by returning.
                Logging.Assert(date != null, "MostRecentDate was null");
                if (date != null)
                {
                    // Compares calendar day, month and year with now: a reading from today shows
                    // only its time (for example "last logged today at" a time), while an older
                    // reading shows its date.
                    if (date.Value.Year == DateTimeOffset.Now.Year && date.Value.Month == DateTimeOffset.Now.Month && date.Value.Day == DateTimeOffset.Now.Day)
                    {
                        bgSubtext.Text = String.Format(AppResources.DataVisBgLastLoggedToday, date.Value.TranslateTime());
                    }
                    else
                    {
                        // DateTimeOffset.MinValue serves as the "never logged" value and selects
                        // the no-data text instead of a formatted date.
                        if (date.Value > DateTimeOffset.MinValue)
                            bgSubtext.Text = String.Format(AppResources.DataVisBgLastLogged, date.Value.TranslateDate());
                        else bgSubtext.Text = AppResources.DataVisBgLastLoggedNoData;
                    }
                }
                else
                {
                    bgSubtext.Text = "";
                }

                // Only a positive reading fills the value and units labels; a zero or negative
                // reading shows "0" and leaves the units label as it was.
                if (value != default(BDQuantity) && value.Value > 0)
                {
                    bgValueLabel.Text = value.ValueString(culture);
                    bgUnitsLabel.Text = value.UnitString(culture);
                }
                else
                {
                    bgValueLabel.Text = "0";
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Error setting up bg labels", ex);
            }

        }
        /// <summary>
        /// Sets up insulint labels
        /// </summary>
        protected void SetupInsulinLabels()
        {
            // The alignment is set before the try block, so it is applied even when the view model
            // or the date range is missing.
            insulinValueLabel.HorizontalTextAlignment = TextAlignment.Center;
            try
            {
                if (ViewModel == null) return;
                if (ViewModel.SelectedDateRange == null) return;
                // The Today range shows a total. Last7Days and Month show an average. Any other range
                // type leaves both labels as they were.
                switch (ViewModel.SelectedDateRange.SpecialDateRange)
                {
                    case DateRange.DateRangeType.Today:
                        // For Today the raw total is shown; for the averaged ranges below the
                        // value is rounded to two decimals, for example 4.1667 shows as 4.17.
                        insulinValueLabel.Text = ViewModel.InsulinTotalUnits.ToString();
                        insulinSubtext.Text = AppResources.DataVisInsulinTotalToday;
                        break;
                    case DateRange.DateRangeType.Last7Days:
                    case DateRange.DateRangeType.Month:
                        insulinValueLabel.Text = Math.Round(ViewModel.InsulinAverageUnits, 2).ToString();
                        insulinSubtext.Text = AppResources.DataVisAverage;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Error setting up insulin labels", ex);
            }

        }
        /// <summary>
        /// Sets up activity labels
        /// </summary>
        protected void SetupActivityLabels()
        {
            StepCountData data = null;
            DateRange date = null;
            // Both the step data and the selected range are needed; if either is null, nothing
            // changes. This method has no try/catch, so any exception reaches the caller.
            if (ViewModel == null) return;

            data = ViewModel.StepCountData;
            date = ViewModel.SelectedDateRange;
            if (data == null || date == null) return;

            Logging.Assert(activityValueLabel != null, "activityValueLabel was null when we tried to update it");
            Logging.Assert(activitySubtext != null, "activitySubtext was null when we tried to update it");
            activityValueLabel.HorizontalTextAlignment = TextAlignment.Center;
            switch (date.SpecialDateRange)
            {
                case DateRange.DateRangeType.Today:
                    // Both branches show TotalStepsAvg formatted with "N0" in the current culture,
                    // for example 12345 shows as "12,345" under en-US; only the subtext differs
                    // between Today and the averaged ranges.
                    activityValueLabel.Text = data.TotalStepsAvg.ToString("N0", CultureInfo.CurrentCulture);
                    activitySubtext.Text = AppResources.DataVisInsulinTotalToday;
                    break;
                case DateRange.DateRangeType.Last7Days:
                case DateRange.DateRangeType.Month:
                    activityValueLabel.Text = data.TotalStepsAvg.ToString("N0", CultureInfo.CurrentCulture);
                    activitySubtext.Text = AppResources.DataVisAverage;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sets up bg graph
        /// </summary>
        protected void SetupBgGraph()
        {
            // When the view is not shown, the method only sets the queue flag, and OnAppearing
            // builds the chart later.
            if (_hasAppeared)
            {
                if (bgChartView == null)
                {
                    // The chart view is created once, sized, and placed in grid row 2, spanning
                    // columns 0 and 1; later calls take the else branch and only swap the Chart.
                    bgChart = new BgChart();
                    bgChartView = new Microcharts.Forms.ChartView() { Margin = 5 };
                    // The history is copied into a new List<object>, so the chart gets its own
                    // list rather than the view model's collection.
                    bgChartView.Chart = bgChart.CreateChart(ViewModel.SelectedDateRange, new List<object>(ViewModel.BloodGlucoseHistory), LogDataType.BLOOD_GLUCOSE, bgChartView, false);
                    // The size comes from the main page when the view is first created, for
                    // example an 800 by 400 page gives a 320 by 320 chart; it is not recomputed on
                    // later rebuilds.
                    bgChartView.HeightRequest = Application.Current.MainPage.Height * 2 / 5;
                    bgChartView.WidthRequest = Application.Current.MainPage.Width - 80;
                    bgLayout.Children.Add(bgChartView);
                    Grid.SetRow(bgChartView, 2);
                    Grid.SetColumn(bgChartView, 0);
                    Grid.SetColumnSpan(bgChartView, 2);
                }
                else
                {
                    bgChartView.Chart = bgChart.CreateChart(ViewModel.SelectedDateRange, new List<object>(ViewModel.BloodGlucoseHistory), LogDataType.BLOOD_GLUCOSE, bgChartView, false);
                }
            }
            else _setupBGGraphQueued = true;
        }
        /// <summary>
        /// Sets up insulin graph
        /// </summary>
        protected void SetupInsulinGraph()
        {
            // Follows the same lazy-create-then-reuse pattern as the glucose graph, with insulin
            // history and the INSULIN data type.
            if (_hasAppeared)
            {
                if (insulinChartView == null)
                {
                    insulinChart = new InsulinChart();
                    insulinChartView = new Microcharts.Forms.ChartView() { Margin = 5 };
                    insulinChartView.Chart = insulinChart.CreateChart(ViewModel.SelectedDateRange, new List<object>(ViewModel.InsulinHistory), LogDataType.INSULIN, insulinChartView, false);
                    insulinChartView.HeightRequest = Application.Current.MainPage.Height * 2 / 5;
                    insulinChartView.WidthRequest = Application.Current.MainPage.Width - 80;
                    insulinLayout.Children.Add(insulinChartView);
                    Grid.SetRow(insulinChartView, 2);
                    Grid.SetColumn(insulinChartView, 0);
                    Grid.SetColumnSpan(insulinChartView, 2);
                }
                else
                {
                    insulinChartView.Chart = insulinChart.CreateChart(ViewModel.SelectedDateRange, new List<object>(ViewModel.InsulinHistory), LogDataType.INSULIN, insulinChartView, false);
                }
            }
            else _setupInsulinGraphQueued = true;
        }
        /// <summary>
        /// Sets up activity graph
        /// </summary>
        protected void SetupActivityGraph()
        {
            // Follows the same pattern again with the STEPS data type; a rebuild is triggered from
            // the BloodGlucoseHistory change and from initial setup.
            if (_hasAppeared)
            {
                if (activityChartView == null)
                {
                    activityChart = new ActivityChart();
                    activityChartView = new Microcharts.Forms.ChartView() { Margin = 5 };
                    activityChartView.Chart = activityChart.CreateChart(ViewModel.SelectedDateRange, new List<object>(ViewModel.BloodGlucoseHistory), LogDataType.STEPS, activityChartView, false);
                    activityChartView.HeightRequest = Application.Current.MainPage.Height * 2 / 5;
                    activityChartView.WidthRequest = Application.Current.MainPage.Width - 80;
                    activityLayout.Children.Add(activityChartView);
                    Grid.SetRow(activityChartView, 2);
                    Grid.SetColumn(activityChartView, 0);
                    Grid.SetColumnSpan(activityChartView, 2);
                }
                else
                {
                    activityChartView.Chart = activityChart.CreateChart(ViewModel.SelectedDateRange, new List<object>(ViewModel.BloodGlucoseHistory), LogDataType.STEPS, activityChartView, false);
                }
            }
            else _setupActivityGraphQueued = true;
        }

        /// <summary>
        /// Sets up initial state of view
        /// </summary>
        /// <param name="viewModel"></param>
        protected override void OnViewModelAdded(DataVisualizationViewModel viewModel)
        {
            // Labels and graphs are built only when some data exists and loading has finished; the
            // graph calls still queue themselves if the view has not appeared yet.
            if (!IsAllDataEmpty() && viewModel.DataLoaded)
            {
                SetupInsulinLabels();
                SetupInsulinGraph();
                SetupBgGraph();
                SetupActivityLabels();
                SetupActivityGraph();
                SetupBgLabels();
            }
            // Visibility is set whether or not the setup above ran, so an empty or unloaded view
            // model hides every panel.
            bgParentLayout.IsVisible = IsBGGraphLayoutVisible() && !IsBGDataEmpty();
            insulinParentLayout.IsVisible = IsInsulinGraphLayoutVisible() && !IsInsulinDataEmpty();
            activityParentLayout.IsVisible = IsStepsGraphLayoutVisible() && !IsActivityDataEmpty();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Vertical gap between panels, used in the panel offsets below.
        /// </summary>
        public static double Spacer = 20;

        public static double HeaderHeight = 32;
        public static double SubtextHeight = 24;
        public static double GraphSpacer = 24;
        public static double ValueHeight = 36;
        public static double UnitsHeight = 20;

        public static double GraphHeight
        {
            get
            {
                return 300;
            }
        }

        public static double GraphY
        {
            get
            {
                // 36 + 20 + 24 = 80, so each chart starts 80 units below the top of its panel,
                // under the value and units labels.
                return ValueHeight + UnitsHeight + GraphSpacer;
            }
        }

        public static Xamarin.Forms.Rectangle HeaderRect
        {
            get
            {
                // The header and subtext sit at the left, with the subtext directly below the
                // 32-unit header; the value and units use x = 1 with width .5, and the units sit
                // directly under the 36-unit value.
                return new Xamarin.Forms.Rectangle(0, 0, .8, HeaderHeight);
            }
        }
        public static Xamarin.Forms.Rectangle SubtextRect
        {
            get
            {
                return new Xamarin.Forms.Rectangle(0, 0 + HeaderHeight, 1, SubtextHeight);
            }
        }
        public static Xamarin.Forms.Rectangle ValueRect
        {
            get
            {
                return new Xamarin.Forms.Rectangle(1, 0, .5, ValueHeight);
            }
        }
        public static Xamarin.Forms.Rectangle UnitsRect
        {
            get
            {
                return new Xamarin.Forms.Rectangle(1, 0 + ValueHeight, .5, UnitsHeight);
            }
        }
        public static Xamarin.Forms.Rectangle GraphRect
        {
            get
            {
                return new Xamarin.Forms.Rectangle(0, GraphY, 1, GraphHeight);
            }
        }

        public static Xamarin.Forms.Rectangle BgGraphLayoutRect
        {
            get
            {
                // The panel height is GraphY + GraphHeight = 80 + 300 = 380.
                return new Xamarin.Forms.Rectangle(0, 0, 1, GraphY + GraphHeight);
            }
        }

        public static Xamarin.Forms.Rectangle InsulinGraphLayoutRect
        {
            get
            {
                // The insulin panel starts after one glucose panel plus the spacer: 380 + 20 =
                // 400.
                return new Xamarin.Forms.Rectangle(0, GraphY + GraphHeight + Spacer, 1, GraphY + GraphHeight);
            }
        }

        public static Xamarin.Forms.Rectangle ActivityGraphLayoutRect
        {
            get
            {
                // The activity panel starts two panel-plus-spacer steps down: (380 + 20) * 2 =
                // 800.
                return new Xamarin.Forms.Rectangle(0, (GraphY + GraphHeight + Spacer) * 2, 1, GraphY + GraphHeight);
            }
        }
        #endregion

        #region Member Variables

        // Only setup the graphs, after they have been selected
        // Prevents a performance issue
        private bool _setupBGGraphQueued = false;
        /// <summary>
        /// Each queued flag is set by its Setup*Graph call while the view is hidden and is cleared
        /// in OnAppearing just before that graph is built.
        /// </summary>
        private bool _setupInsulinGraphQueued = false;
        private bool _setupActivityGraphQueued = false;

        // Set to true when OnAppearing is called. Set to false when OnDisappearing is called.
        // We don't want to setup graphs when this view isn't visible. That's why this value
        // is checked before calling SetupActivityGraph, etc
        bool _hasAppeared = false;

        /// <summary>
        /// The chart views and their chart builders are null until the matching graph is first set
        /// up; after that they are reused, and a null chart view is what signals that creation and
        /// placement are still needed.
        /// </summary>
        Microcharts.Forms.ChartView activityChartView;
        Microcharts.Forms.ChartView insulinChartView;
        Microcharts.Forms.ChartView bgChartView;
        BgChart bgChart;
        InsulinChart insulinChart;
        ActivityChart activityChart;

        #endregion
    }
}
