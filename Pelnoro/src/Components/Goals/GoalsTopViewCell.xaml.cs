/*
 * Shows the header cell of a goals list with the current goal's name, HTML description and a
 * progress tracker. On the first non-null binding context, the cell subscribes to that item's
 * property changes, and every change calls Update to redraw. On Android the description goes into
 * an HTML label; on other platforms it goes into an auto-sizing web view. Both start hidden and
 * are shown once Update has a current goal and history item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LANBEREX.Common.Mobile.Components.WebViews;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using GalaSoft.MvvmLight;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Pelnoro.Pages.ValueConverters;
using Pelnoro.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Goals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalsTopViewCell : ViewCell
    {
        /// <summary>
        /// Set on the first non-null binding context, so the PropertyChanged subscription happens
        /// only once and later context changes are ignored.
        /// </summary>
        private bool hasSet = false;
        private AutoSizeWebView _autoSizeWebView;
        private BDLabel _htmlLabel;
        public GoalsTopViewCell()
        {
            InitializeComponent();

            // Only one of _htmlLabel and _autoSizeWebView is created, chosen by platform. Update
            // branches on the same check, so it only touches the one that exists.
            if (Device.RuntimePlatform == Device.Android)
            {
                _htmlLabel = new BDLabel
                {
                    TextType = TextType.Html,
                    FontSize = ResourceUtil.GetPlatformAdjustedValue<double>("StandardFont"),
                    FontAttributes = FontAttributes.None,
                    IsVisible = false,
                    TextColor = (Color) Application.Current.Resources["DefaultTextColor"],
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0,0,20,0),
                    AutomationId = "GoalSecondayDescriptionLabel"
                };

                HtmlContentLayout.Children.Add(_htmlLabel);
            }
            else
            {
                _autoSizeWebView = new AutoSizeWebView
                {
                    Margin = new Thickness(0,0,20,10),
                    AutomationId = "GoalSecondayDescriptionLabel",
                    IsVisible = false,
                    HeightRequest = 200,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                HtmlContentLayout.Children.Add(_autoSizeWebView);
            }
            BindingContextChanged += BindingContextChangedHandler;
        }

        /// <summary>
        /// Runs when the context is set, then subscribes and draws immediately, so the cell is
        /// filled without waiting for a property change.
        /// </summary>
        private void BindingContextChangedHandler(object sender, EventArgs e)
        {
            if (this.BindingContext == null || hasSet)
                return;

            hasSet = true;
            var goalListItemModel = (this.BindingContext as GoalListItemModel);
            goalListItemModel.PropertyChanged += OnPropertyChanged;
            Update();
        }

        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update();
        }

        protected void Update()
        {
            // Rechecks the type on every call, so a change to a context of another type leaves the
            // views as they are.
            if (!(this.BindingContext is GoalListItemModel goalListItemModel))
                return;

            GoalsHomeViewModel viewModel = goalListItemModel.ViewModel;

            // If either the current goal or its history item is missing, nothing is updated, and
            // the cell keeps its previous or hidden content.
            if (viewModel?.CurrentGoal == null || viewModel.CurrentGoalHistoryItem == null)
            {
                return;
            }

            GoalDescriptionLabel.Text = viewModel.CurrentGoal.DisplayName;
            if (Device.RuntimePlatform == Device.Android)
            {
                _htmlLabel.Text = viewModel.CurrentGoal.SelectionText;
                _htmlLabel.IsVisible = true;
            }
            else
            {
                _autoSizeWebView.HtmlString = HtmlUtils.WrapInHtml(viewModel.CurrentGoal.SelectionText, "12");
                _autoSizeWebView.IsVisible = true;
            }
            goalTracker.ShowSmallIcon = true;
            goalTracker.SvgSource = viewModel.CurrentGoal.InactiveIconSvg;
            // Dailies are generated with the device's current UTC offset, so the day boundaries
            // follow local time.
            SortedSet<DailyStatusViewModel> dailies = viewModel.CurrentGoalHistoryItem.GenerateEffectiveDailies(DateTimeOffset.Now.Offset);
            int successfulDays = 0;
            // Starting at 1 keeps the ratio finite when there are no dailies: progress animates to
            // 0/1 = 0 and the subheader shows 1. With 3 successes among 5 dailies, it animates to
            // 0.6, with header "3" and subheader formatted with "5".
            int totalDays = 1;
            if (dailies != null && dailies.Count > 0)
            {
                successfulDays = viewModel.CurrentGoalHistoryItem.CountSuccessDays(dailies);
                totalDays = dailies.Count;
            }

            goalTracker.ShowText();
            goalTracker.GoalProgressColor =
                (Color) GoalTypeToColorConverter.Create.Convert(viewModel.CurrentGoal.GoalType, null, null, null);
            goalTracker.AnimateTo((double) successfulDays / (double) totalDays, 2000L);
            goalTracker.HeaderText = successfulDays.ToString();
            goalTracker.SubHeaderText =
                string.Format(AppResources.DailyTrackerStatusFormat,
                    (totalDays).ToString());
            // The automation name uses GoalTracker.DefaultProgressColor, not the per-goal color
            // assigned above.
            goalTracker.SetValue(AutomationProperties.NameProperty, "GoalColour_" + GoalTracker.DefaultProgressColor.ToHex());
        }
    }
}
