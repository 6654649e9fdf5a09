/*
 * Shows a data page with three sub-views (graphs, overview, history) that a tab bar switches
 * between, plus a date range picker that writes its choice into the ViewModel the sub-views share.
 * The constructor builds the tab bar and back button, then hands the page's ViewModel to each
 * sub-view. The picker is wired once, from OnAppearing after a main-thread post. After that, its
 * property changes flow through DateRangePicker_PropertyChanged into ViewModel.SelectedDateRange.
 * The back action moves the selection to the last-7-days range when the list has one, then opens
 * the dashboard modal.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Pelnoro.Components.DataVis;
using Pelnoro.Utils;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataVisualizationPage : BDContentPage<DataVisualizationViewModel>
    {
        /// <summary>
        /// Navigation constants carried by each TabItem: OnTabBarSelectionChanged switches on them
        /// and the analytics event reports them.
        /// </summary>
        public const string GRAPHS = "graphs";
        public const string HISTORY = "history";
        public const string OVERVIEW = "overview";

        /// <summary>
        /// Written only by the picker handler, and only when the picker's SelectedItem is a
        /// DateRange.
        /// </summary>
        protected DateRange lastSelectedDateRange;
        /// <summary>
        /// Double-checked guard: SetupDateRangePicker tests it before and inside the lock, and sets
        /// it last, so the wiring runs at most once.
        /// </summary>
        private bool isDateRangePickerSetup;
        private object isDateRangePickerSetupLock = new object();

        public DataVisualizationPage()
            : base(false, Color.White, true)
        {
            InitializeComponent();

            // The padding is overridden to 0 because of the image header.
            Padding = new Thickness(0);

            // Using PO indicates that it was using safe area inset, but now need to show the bottomnav
            // that is already accounting for safeareainset.
            UseSafeAreaInset = true;

            StyleDateRangePicker();
            SetupTabBar();
            SetupBackButton();

            ShowBottomNav = true;

            // All three sub-views get the same ViewModel instance that the picker writes
            // SelectedDateRange to.
            graphSubView.AddViewModel(ViewModel);
            overviewSubView.AddViewModel(ViewModel);
            historySubView.AddViewModel(ViewModel);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Of the three sub-views, only the graph sub-view is told about appearing and
            // disappearing.
            graphSubView.OnAppearing();

            // Setting up the date range picker after a delay on the main thread, to try and
            // set the initially selected value.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Posted each time the page appears, but the setup flag makes every call after the
                // first return at once.
                SetupDateRangePicker();
            });
        }

        protected override void OnDisappearing()
        {
            graphSubView.OnDisappearing();
        }

        private void StyleDateRangePicker()
        {
            dateRangePicker.FontFamily = Components.ViewExtensions.GetFontFamily(FontAttributes.Bold, FontFamilyType.SourceSansPro);
            dateRangePicker.FontSize = ResourceUtil.GetPlatformAdjustedValue<double>("PageHeaderFontSize");
        }

        private void DateRangePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // A SelectedItem that is not a DateRange casts to null and leaves the ViewModel
                // unchanged.
                if (e.PropertyName == "SelectedItem")
                {
                    if (dateRangePicker?.SelectedItem != null)
                    {
                        lastSelectedDateRange = dateRangePicker.SelectedItem as DateRange;

                        if (lastSelectedDateRange != null)
                        {
                            ViewModel.SelectedDateRange = lastSelectedDateRange;
                        }
                    }
                }
                else if (e.PropertyName == "ItemsSource" && dateRangePicker.ItemsSource != null && dateRangePicker.SelectedItem == null)
                {
                    // The picker has items but nothing selected yet, so select the default range.
                    DateRange selectedDateRange = !ViewModel.IsDataLoggedinLast7Days ? ViewModel.DateRanges.FirstOrDefault(x => x.SpecialDateRange == DateRange.DateRangeType.Last14Days) : ViewModel.DateRanges.FirstOrDefault(x => x.SpecialDateRange == DateRange.DateRangeType.Last7Days);

                    // The default is the Last7Days range when data was logged in the last 7 days,
                    // otherwise Last14Days; FirstOrDefault yields null if the list has no such
                    // range. Setting SelectedItem raises another SelectedItem change, which goes
                    // through the first branch and writes the same range again.
                    ViewModel.SelectedDateRange = selectedDateRange;
                    dateRangePicker.SelectedItem = selectedDateRange;
                }

                // Workaround for issue where the underlying label does not update
                // after changing programmatically.
                pickerLayout.IsVisible = false;
                // Runs after every picker property change, including ones neither branch handles.
                pickerLayout.IsVisible = true;
            });
        }

        /// <summary>
        /// This can not be called before the ViewModel is initialized
        /// </summary>
        protected void SetupDateRangePicker()
        {
            // Lock-free fast path for repeat calls once setup has finished.
            if (isDateRangePickerSetup)
            {
                return;
            }

            lock (isDateRangePickerSetupLock)
            {
                if (isDateRangePickerSetup)
                {
                    return;
                }

                // The picker displays each DateRange by its Label property.
                dateRangePicker.ItemDisplayBinding = new Binding("Label");
                // Removing before adding keeps exactly one subscription even if this code runs
                // again.
                dateRangePicker.PropertyChanged -= DateRangePicker_PropertyChanged;
                dateRangePicker.PropertyChanged += DateRangePicker_PropertyChanged;

                // If DateRanges is still null here, no default is chosen now; the handler
                // subscribed above chooses it when ItemsSource is set with nothing selected.
                if (ViewModel.DateRanges != null)
                {
                    DateRange selectedDateRange = !ViewModel.IsDataLoggedinLast7Days ? ViewModel.DateRanges.FirstOrDefault(x => x.SpecialDateRange == DateRange.DateRangeType.Last14Days) : ViewModel.DateRanges.FirstOrDefault(x => x.SpecialDateRange == DateRange.DateRangeType.Last7Days);

                    ViewModel.SelectedDateRange = selectedDateRange;
                    dateRangePicker.SelectedItem = selectedDateRange;
                }
                pickerArrow.Clicked -= OnPickerArrowClicked;
                pickerArrow.Clicked += OnPickerArrowClicked;

                // Set only after the picker and arrow are wired, so a concurrent caller waiting on
                // the lock returns without repeating the work.
                isDateRangePickerSetup = true;
            }
        }

        /// <summary>
        /// Focusing the picker is how the arrow button opens its selection list.
        /// </summary>
        protected void OnPickerArrowClicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                dateRangePicker.Focus();
            });
        }

        protected void SetupTabBar()
        {
            var tabs = new List<TabItem>();

            tabs.Add(
                new TabItem(AppResources.DataVisualizationTabGraphs, GRAPHS));

            tabs.Add(
                new TabItem(AppResources.DataVisualizationTabOverview, OVERVIEW));

            tabs.Add(
                new TabItem(AppResources.DataVisualizationTabHistory, HISTORY));

            tabBar.SetTabItems(tabs);
            // Subscribed once from the constructor, so each tap is handled once.
            tabBar.Tapped += OnTabBarSelectionChanged;
        }

        protected void SetupBackButton()
        {
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += OnBackClicked;
            dvBack.GestureRecognizers.Add(backTap);
        }

        /// <summary>
        /// Event handler for the tab bar selection change.  Replace
        /// the content below the tab bar accordingly.
        /// </summary>
        protected async void OnTabBarSelectionChanged(object sender, TabTappedArgs e)
        {
            // Each case scrolls tabContentView to the top without animation before swapping
            // sub-views; the history case also hides tabContentView. A constant that matches no
            // case changes nothing but is still tracked below.
            switch (e.TabItem.NavigationConstant)
            {
                case GRAPHS:
                    await tabContentView.ScrollToAsync(0, 0, false);
                    graphSubView.IsVisible = true;
                    overviewSubView.IsVisible = false;
                    historySubView.IsVisible = false;

                    tabContentView.IsVisible = true;
                    break;
                case HISTORY:
                    await tabContentView.ScrollToAsync(0, 0, false);

                    historySubView.IsVisible = true;
                    overviewSubView.IsVisible = false;
                    graphSubView.IsVisible = false;

                    tabContentView.IsVisible = false;
                    break;

                case OVERVIEW:
                    await tabContentView.ScrollToAsync(0, 0, false);

                    overviewSubView.IsVisible = true;
                    graphSubView.IsVisible = false;
                    historySubView.IsVisible = false;

                    tabContentView.IsVisible = true;
                    break;
            }

            // The null-conditional call skips tracking when no analytics service is located.
            IoCRegistry.Locate<IAnalyticsService>(true, false)?.TrackEventInBackground(
                "My Data - View Detail Page",
                new Dictionary<string, string>() { { "Detail Page", e.TabItem.NavigationConstant } });
        }

        /// <summary>
        /// Resets the range, disables the picker so dates stay fixed during navigation, then opens
        /// the dashboard as a modal.
        /// </summary>
        private void OnBackClicked(object sender, EventArgs e)
        {
            //reseting the date to the last 7 days and coming back home
            ResetDate();
            // whenever navigatetoHome is called it does Initialisze method in background
            //since the dates are affected navigating it to the modal
            dateRangePicker.IsEnabled = false;
            IoCRegistry.Locate<IBDNavigationService>(true, false).NavigateToModal<DashboardHomeViewModel>(null);
        }

        /// <summary>
        /// Change the date range to 7 days
        /// </summary>
        protected void ResetDate()
        {
            // Does nothing when there is no selection or it is already Last7Days; only the
            // ViewModel is changed, not the picker's SelectedItem.
            if (ViewModel.SelectedDateRange != null && ViewModel.SelectedDateRange.SpecialDateRange != DateRange.DateRangeType.Last7Days)
            {
                var isFound = false;
                int i;
                for (i = 0; i < ViewModel.DateRanges.Count && !isFound; i++)
                {
                    if (ViewModel.DateRanges[i].SpecialDateRange == DateRange.DateRangeType.Last7Days)
                    {
                        isFound = true;
                        // The break leaves the loop before i++, so i still indexes the match; with
                        // DateRanges [Last14Days, Last7Days], i ends at 1.
                        break;
                    }
                }

                // If no Last7Days range exists, the current selection is kept.
                if (isFound)
                {
                    ViewModel.SelectedDateRange = ViewModel.DateRanges[i];
                }
            }
        }
    }
}
