/*
 * Fills a blood-glucose, insulin and activity overview from the bound view model and shows the
 * progress of a blood-glucose cleanup. The constructor registers for MigrationMessage so progress
 * reports reach bgCleanupLayout. Later property changes are moved to the main thread and routed by
 * property name to one of three setup methods, each followed by a visibility update for its
 * section. When the view model is attached, OnViewModelAdded runs all three setups at once, but
 * only if data is already loaded. Public static rectangles and heights hold layout geometry.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Utils;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Branding.Strings;
using Pelnoro.Resources;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.DataVis
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class OverviewSubView : SubViewBase
    {
        /// <summary>
        /// Each getter builds a new Rectangle on every read from the static heights below, so
        /// changing a height changes later reads; e.g. SeparatorRect's y is HeaderHeight + 4 = 32.
        /// </summary>
        public static Rectangle BgSectionLayoutRect => new Rectangle(0, 0, 1, BgSectionHeight);
        public static Rectangle HeaderTextRectRect => new Rectangle(0, 0, 1, HeaderHeight);
        public static Rectangle SeparatorRect => new Rectangle(0, HeaderHeight + 4, 1, 1);
        /// <summary>
        /// The y here is 28 + 4 + 20 = 52: the header, the separator gap and Spacer.
        /// </summary>
        public static Rectangle bgAverageLabelRect => new Rectangle(0, HeaderHeight + 4 + Spacer, 0.5, SubtextHeight);
        public static Rectangle bgValueLabelRect => new Rectangle(1, HeaderHeight + 4 + Spacer, 1, SubtextHeight);
        public static Rectangle stepsGridRect => new Rectangle(0, HeaderHeight + 4 + Spacer, 1, 68);

        /// <summary>
        /// These are mutable public static fields, so every instance shares them and every
        /// rectangle getter reads them.
        /// </summary>
        public static double BgSectionHeight = 280;
        public static double ActivitySectionHeight = 300;
        public static double HeaderHeight = 28;
        public static double SubtextHeight = 24;
        public static double GraphHeight = 140;
        public static double InsulinItemHeight = 138;
        public static double InsulinItemSpacer = 12;
        public static double Spacer = 20;

        public OverviewSubView()
        {
            InitializeComponent ();

            // bg cleanup progress subscription
            var iMessageQueue = IoCRegistry.Locate<IMessageQueue>(true, logOnError: false);
            // Registers this view as the recipient, so each MigrationMessage published on the
            // queue calls UpdateMigrationProgress.
            iMessageQueue.Register<MigrationMessage>(this, UpdateMigrationProgress);
        }

        protected void UpdateMigrationProgress(MigrationMessage message)
        {
            // Passes status, percentage and the in-progress flag straight to the cleanup layout.
            bgCleanupLayout.UpdateStatus(message.Status, message.MigrationStatusInPercentage, message.IsFhiMigrationInProgess);
        }

        protected override void OnViewModelPropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            // Labels and layouts must be changed on the main thread, so the property change is
            // handled there rather than on the thread that raised it.
            Device.BeginInvokeOnMainThread (() => {
                string _propertyName = e.PropertyName;

                // This branch sets visibility from the overview preference alone, without the
                // empty-data check used for BloodGlucoseLogData.
                if (_propertyName.Equals (nameof (ViewModel.BloodGlucoseHistory))) {
                    bgLayout.IsVisible = IsBGOverviewLayoutVisible ();
                    bgCleanupParentLayout.IsVisible = ViewModel.IsBGCleanupInProgress;
                    if (bgCleanupParentLayout.IsVisible)
                    {
                        // The message is built locally from the view model status and the
                        // service's progress; IsFhiMigrationInProgess keeps its default of false.
                        UpdateMigrationProgress(new MigrationMessage { Status = ViewModel.BGStatus, MigrationStatusInPercentage = IoCRegistry.Locate<IBGEventDataService>().BGMigrationProgress });
                    }
                } else if (_propertyName.Equals (nameof (ViewModel.BloodGlucoseLogData))) {
                    if (ViewModel.BloodGlucoseLogData != null) {
                        SetupBgSection ();
                    }
                    // Visibility is recomputed even when the log data is null, so a cleared data
                    // set can hide the section.
                    bgLayout.IsVisible = IsBGOverviewLayoutVisible () && !IsBGDataEmpty (); 
                    bgCleanupParentLayout.IsVisible = ViewModel.IsBGCleanupInProgress;
                    if (bgCleanupParentLayout.IsVisible)
                    {
                        UpdateMigrationProgress(new MigrationMessage { Status = ViewModel.BGStatus, MigrationStatusInPercentage = IoCRegistry.Locate<IBGEventDataService>().BGMigrationProgress });
                    }
                } else if (_propertyName.Equals (nameof (ViewModel.InsulinDoseLogData))) {
                    if (ViewModel.InsulinDoseLogData != null) {
                        // Rebuilding the insulin list is itself queued on the main thread inside
                        // LayoutInsulinAndSteps.
                        LayoutInsulinAndSteps ();
                    }
                    insulinLayout.IsVisible = IsInsulinOverviewLayoutVisible () && !IsInsulinDataEmpty ();
                } else if (_propertyName.Equals (nameof (ViewModel.StepCountData))) {
                    if (ViewModel.StepCountData != null) {
                        SetupActivityLabels ();
                    }
                    activityLayout.IsVisible = IsStepsOverviewLayoutVisible() && !IsActivityDataEmpty();
                }
            });
        }

        protected override void OnViewModelAdded (DataVisualizationViewModel viewModel)
        {
            // Setup runs only when some data exists and loading is finished, but the four
            // visibility flags below are set in every case.
            if (!IsAllDataEmpty() && viewModel.DataLoaded) {
                SetupBgSection ();
                LayoutInsulinAndSteps ();
                SetupActivityLabels ();
            }

            bgLayout.IsVisible = IsBGOverviewLayoutVisible() && !IsBGDataEmpty ();
            bgCleanupParentLayout.IsVisible = ViewModel.IsBGCleanupInProgress;
            insulinLayout.IsVisible = IsInsulinOverviewLayoutVisible() && !IsInsulinDataEmpty ();
            activityLayout.IsVisible = IsStepsOverviewLayoutVisible() && !IsActivityDataEmpty();
        }

        public void SetupBgSection ()
        {
            // With no preferred unit the whole section is left unchanged, including the labels and
            // the doughnut.
            if (ViewModel != null && ViewModel.UserPreferredBGUOM != null)
            {   
                UnitOfMeasure displayUOM = ViewModel.UserPreferredBGUOM ?? UnitOfMeasure.MilligramsPerDeciliter;
                try
                {
                    var culture = IoCRegistry.Locate<ILocalize>(true).GetCurrentCultureInfo();
                    BloodGlucoseData _bloodGlucoseData = ViewModel.BloodGlucoseLogData;

                    if (ViewModel != null && _bloodGlucoseData != null) {
                        // F0 rounds to a whole percent, e.g. 12.6 becomes "13%".
                        highLabel.Text = $"{_bloodGlucoseData.HighPercentage.ToString ("F0")}%";
                        inRangeLabel.Text = $"{_bloodGlucoseData.InRangePercentage.ToString ("F0")}%";
                        lowLabel.Text = $"{_bloodGlucoseData.LowPercentage.ToString ("F0")}%";

                        // A positive average is converted to the display unit; a missing or
                        // non-positive one shows a zero quantity in that unit instead.
                        if (_bloodGlucoseData.Average != null && _bloodGlucoseData.Average.Value > decimal.Zero) {
                            bgValueLabel.Text = $"{ _bloodGlucoseData.Average.ConvertTo(displayUOM).ToString(culture) }";
                        } else
                        {
                            bgValueLabel.Text = $"{ new BDQuantity(0, displayUOM).ToString(culture) }";
                        }

                        // Zero percentages get no section, so the doughnut receives between zero
                        // and three sections, in high, in-range, low order, coloured from
                        // application resources.
                        var bgSections = new List<DoughnutSection> ();
                        if (_bloodGlucoseData.HighPercentage > 0)
                            bgSections.Add (new DoughnutSection (_bloodGlucoseData.HighPercentage, ((Color)Application.Current.Resources ["BgHighColor"])));
                        if (_bloodGlucoseData.InRangePercentage > 0)
                            bgSections.Add (new DoughnutSection (_bloodGlucoseData.InRangePercentage, ((Color)Application.Current.Resources ["BgInRangeColor"])));
                        if (_bloodGlucoseData.LowPercentage > 0)
                            bgSections.Add (new DoughnutSection (_bloodGlucoseData.LowPercentage, ((Color)Application.Current.Resources ["BgLowColor"])));

                        bgDoughnutGraph.Sections = bgSections;
                    }
                } catch (Exception ex) {
                    // Any failure while filling the section leaves the value label formatted from
                    // the unit's string with "0", and the error is logged.
                    bgValueLabel.Text = String.Format (displayUOM.ToString(), "0");
                    Logging.Error ("Unable to setup BG section", ex);
                }
            }
        }

        public void SetupActivityLabels ()
        {
            if (ViewModel != null && ViewModel.StepCountData != null) {
                // N0 with the current culture gives a grouped whole number, e.g. 12345.6 becomes
                // "12,346" under en-US.
                averageStepsLabel.Text = $"{ViewModel.StepCountData.TotalStepsAvg.ToString("N0", System.Globalization.CultureInfo.CurrentCulture)}" ?? "";
                activeDaysLabel.Text = String.Format ("{0}", ViewModel.StepCountData.ActiveDays);
            }
        }

        public void LayoutInsulinAndSteps ()
        {
            // The rebuild is queued, so callers return before OverviewInsulinList is repopulated.
            Device.BeginInvokeOnMainThread (() => {
                try {
                    // Logging.Assert's result is used as a guard: a false condition ends the
                    // rebuild early.
                    if (!Logging.Assert (insulinLayout != null, "Insulin layout was null") ||
                        !Logging.Assert (insulinLayout.Children != null, "Insuling Layout children was null"))
                    {
                        return;
                    }

                    // The list is cleared before the remaining checks, so a failed check leaves it
                    // empty rather than stale.
                    ViewModel.OverviewInsulinList.Clear();

                    List<InsulinDoseData> _insulinData = ViewModel.InsulinDoseLogData;
                    if (!Logging.Assert(_insulinData != null, "Insulin dose log data was null"))
                    {
                        return;
                    }

                    if (!Logging.Assert(ViewModel.SelectedDateRange != null, "SelectDateRange was null"))
                    {
                        return;
                    }

                    // One overview item is added per dose entry, keeping the order of
                    // InsulinDoseLogData.
                    for (int i = 0; i < _insulinData?.Count; i++) {
                        InsulinDoseData d = _insulinData[i];
                        // The default colour stays unless a medication id gives a chart colour;
                        // only a colour with alpha above zero is used for the dot.
                        Color color = new Color();
                        if (!string.IsNullOrEmpty(d.MedicationId)) {
                            color = InsulinChart.GetColor(d.MedicationId);
                        }
                        var insulinItem = new OverviewInsulinItem {
                            InsulinName = d.Medication?.TranslateName(), // FHIR Name Translation
                            AverageUnits = (d.TotalDoseAmount/ d.NbrOfDaysDoseGiven).ToString("F2"),
                            TotalDoses = d.TotalDoses.ToString(),
                            InsulinDotTintColor = color.A > 0 ? color : new Color()
                        };
                        // Every item except the last shows a separator.
                        if (i < _insulinData.Count - 1) {
                            insulinItem.IsSeperatorVisible = true;
                        }
                        ViewModel.OverviewInsulinList.Add(insulinItem);
                    }
                } catch (Exception ex) {
                    // Items added before an exception stay in the list; the error is only logged.
                    Logging.Error ("Unable to setup Insulin/Steps section", ex);
                }
            });
        }
    }
}
