/*
 * Drives a reminder-creation screen whose three sections (type, day, time) are dimmed or lit by
 * opacity to follow the view model's Phase. OnAppearing resets the page to the first step, and on
 * Android it subscribes to the picker's cancel event, which OnDisappearing removes again. When
 * IsSelectingTime turns true, the picker is focused. When the picker loses focus, it is hidden and
 * its time is passed to the view model.
 */
using System;
using System.ComponentModel;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Branding.Strings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    public partial class NewRemindersPage : BDContentPage<NewRemindersViewModel>
    {
        public NewRemindersPage() : base(true, Color.White, false)
        {
            InitializeComponent();
            PageTitle = ViewModel.Title;
            HasBackButton = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each appearance starts with the type-selection look, the same as the
            // ReminderTypeSelection case below.
            TypeSelectionSection.Opacity = 1;
            DaySelectionSection.Opacity = 0.4;
            TimeSelectionSection.Opacity = 0.4;

            // The list height is set to 76 units per option, so 3 options give 228.
            StackParentRemindersTypeList.HeightRequest = ViewModel.ReminderSelectionOptions.Count * 76;

            // Subscribing here and unsubscribing in OnDisappearing keeps exactly one handler
            // attached while the page is shown, even across repeated appearances.
            if (Device.RuntimePlatform == Device.Android)
                ReminderTimePicker.OnCancel += ReminderTimePicker_OnCancel;
        }

        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform == Device.Android)
                ReminderTimePicker.OnCancel -= ReminderTimePicker_OnCancel;

            base.OnDisappearing();
        }

        private void ReminderTimePicker_OnCancel(object sender, EventArgs e)
            => ViewModel.RemoveLastTime();

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the change to true acts here; OnTimeSelection_Completed does the hiding.
            if (e.PropertyName.Equals(nameof(NewRemindersViewModel.IsSelectingTime)))
            {
                if (ViewModel.IsSelectingTime)
                {
                    if (Device.RuntimePlatform == Device.Android)
                        ReminderTimePicker.IsVisible = true;

                    // The focus call is queued on the main thread, so it runs after the current
                    // property-change handling has finished.
                    Device.BeginInvokeOnMainThread(() => ReminderTimePicker.Focus());
                }
            }

            if (e.PropertyName.Equals(nameof(NewRemindersViewModel.Phase)))
            {
                switch (ViewModel.Phase)
                {
                    case NewReminderScreenEntryPhase.ReminderTypeSelection:
                    {
                        TypeSelectionSection.Opacity = 1;
                        DaySelectionSection.Opacity = 0.4;
                        TimeSelectionSection.Opacity = 0.4;
                        break;
                    }
                    // Both day phases light the first two sections, and time stays at 0.4 until
                    // TimeOfDateSelection.
                    case NewReminderScreenEntryPhase.DayTypeSelection:
                    case NewReminderScreenEntryPhase.DayOfTheWeekSelection:
                    {
                        TypeSelectionSection.Opacity = 1;
                        DaySelectionSection.Opacity = 1;
                        TimeSelectionSection.Opacity = 0.4;
                        break;
                    }
                    case NewReminderScreenEntryPhase.TimeOfDateSelection:
                    {
                        TypeSelectionSection.Opacity = 1;
                        DaySelectionSection.Opacity = 1;
                        TimeSelectionSection.Opacity = 1;
                        break;
                    }
                    // Unlisted phases fall back to the type-selection look.
                    default:
                    {
                        TypeSelectionSection.Opacity = 1;
                        DaySelectionSection.Opacity = 0.4;
                        TimeSelectionSection.Opacity = 0.4;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the picker if it was shown for Android, then hands its Time to the view model on
        /// every platform.
        /// </summary>
        private void OnTimeSelection_Completed(object sender, FocusEventArgs e)
        {
            if (ReminderTimePicker.IsVisible == true)
            {
                ReminderTimePicker.IsVisible = false;
            }
            ViewModel.SetSelectedTime(ReminderTimePicker.Time);
        }

        /// <summary>
        /// Clearing the selection at once stops the row from staying highlighted.
        /// </summary>
        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e) => TimesListView.SelectedItem = null;
    }
}
