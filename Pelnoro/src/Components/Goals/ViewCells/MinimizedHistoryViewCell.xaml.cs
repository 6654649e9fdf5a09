/*
 * A list cell that shows a goal's daily status. When its binding context becomes a
 * GoalListItemModel, it subscribes to that item's property changes and redraws whenever
 * AdditionalData changes. Update reads the item's DailyStatusViewModel and the parent view model's
 * current history item, sets a "last updated" label, and swaps the single icon inside checkHolder
 * for a check mark or a turned arrow. If any of these pieces is missing, Update returns early and
 * leaves the cell unchanged.
 */
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight;

namespace Pelnoro.Components.Goals.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinimizedHistoryViewCell : ViewCell
    {
        public MinimizedHistoryViewCell()
        {
            InitializeComponent();
            BindingContextChanged += OnBindingContextChanged;
        }
        
        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            if (BindingContext == null)
            {
                return;
            }

            GoalListItemModel viewModel = BindingContext as GoalListItemModel;
            if (viewModel == null)
            {
                return;
            }
            // Subscribing before the first Update means later AdditionalData changes redraw the
            // cell, while the call below draws it right away.
            viewModel.PropertyChanged += OnPropertyChanged;
            Update();
        }
        
        protected void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only AdditionalData triggers a redraw; changes to other properties are ignored.
            if (e.PropertyName == nameof(GoalListItemModel.AdditionalData))
            {
                Update();
            }
        }

        protected void Update()
        {

            if (BindingContext == null)
            {
                return;
            }

            GoalListItemModel viewModel = BindingContext as GoalListItemModel;
            if (viewModel == null)
            {
                return;
            }
            var parentViewModel = viewModel.ViewModel;
            if (parentViewModel == null)
            {
                return;
            }
            Logging.Assert(parentViewModel != null, "View model must be set");

            // The starting height of 20 never survives, because both branches below set their own
            // height and width.
            var image = new BDImage() { HeightRequest = 20 };

            Logging.Assert(viewModel.AdditionalData != null, "AdditionalData must be set");
            if (viewModel.AdditionalData == null)
            {
                return;
            }

            DailyStatusViewModel status = viewModel.AdditionalData as DailyStatusViewModel;
            Logging.Assert(status != null, "status must be set");
            if (status == null)
            {
                return;
            }

            if (parentViewModel.CurrentGoalHistoryItem == null)
            {
                return;
            }

            DateTimeOffset now = DateTimeOffset.Now;
            DateTimeOffset lastModified = parentViewModel.CurrentGoalHistoryItem.LastModifiedUTC.ToLocalTime();
            // The label is set only when the item was modified more than two seconds after it
            // started. For example, a start of 10:00:00 and a last change at 10:00:01 leaves the
            // label's previous text in place.
            if (lastModified.Subtract(parentViewModel.CurrentGoalHistoryItem.StartUTC).TotalSeconds > 2)
            {
                // A change on today's local calendar day shows just the time, and an older change
                // shows the date.
                if (now.Year == lastModified.Year 
                    && now.Month == lastModified.Month 
                    && now.Day == lastModified.Day)
                {
                    LastUpdatedLabel.Text = string.Format(AppResources.GoalsLastUpdatedAt, BundleResourceManager.TranslateTime(lastModified));
                }
                else
                {
                    LastUpdatedLabel.Text = string.Format(AppResources.GoalsLastUpdatedAt, BundleResourceManager.TranslateDate(lastModified));
                }
            }

            if (status.Success)
            {
                image.Source = "md_check_bold.svg";
                image.AutomationId = "GoalCheckIcon";
                image.HeightRequest = 12;
                image.WidthRequest = 17;
                image.TintColor = (Color)Xamarin.Forms.Application.Current.Resources["Accent12Color"];
            }
            else
            {
                image.AutomationId = "GoalActionIcon";
                image.Source = "md_arrow_back.svg";
                // The back arrow is animated half a turn over 250 ms so it points the other way;
                // the animation is not awaited.
                image.RotateTo(180, 250);
                image.TintColor = (Color)Xamarin.Forms.Application.Current.Resources["Accent12Color"];
                image.HeightRequest = 14;
                image.WidthRequest = 20;
            }

            Logging.Assert(checkHolder != null, "checkHolder must be set");
            // Clearing before adding keeps exactly one icon in the holder across repeated updates.
            checkHolder.Children.Clear();
            checkHolder.Children.Add(image);
        }
    }
}
