/*
 * Runs a popup for logging health readings by voice. It mirrors view model property changes onto
 * its controls, builds tappable log-type options, and stacks each newly logged reading at the top
 * of a list. When the view model reports done, entries become editable and are validated. Every
 * entry change rescans the list, flags blood glucose readings that share a date, hour and minute,
 * and enables Save only when all entries pass. Change handlers attached to the entries are removed
 * in PageDisappeared.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.Enums;
using Xamarin.Essentials;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using Pelnoro.Components.Data;
using LANBEREX.IDM.Mobile;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoiceLogDataPopup : BDSemiFullPagePopup<VoiceLogDataViewModel>
    {
        public VoiceLogDataPopup() : base()
        {
            InitializeComponent();
            // Passes the XAML root container to the base popup class as its Container.
            Container = MainContainer;
            BackgroundColor = Color.Transparent;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Only hides voice entry when internet is missing at appearance; later connectivity
            // changes are handled by the HasInternetAccess branch of OnViewModelPropertyChanged.
            if (!ViewModel.HasInternetAccess)
            {

                NoInternetMessageContainer.IsVisible = true;
                VoiceEntryContainer.IsVisible = false;

            }
        }

        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            base.OnViewModelPropertyChanged(sender, e);




            // Every branch below touches controls, so the whole dispatch runs on the main thread
            // whichever thread raised the property change.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (e.PropertyName == nameof(VoiceLogDataViewModel.AvailableLogProperties))
                {
                    RenderLogItemOptions();

                }
                else if (e.PropertyName == nameof(VoiceLogDataViewModel.IsListening) ||
                         e.PropertyName == nameof(VoiceLogDataViewModel.HasValues))
                {

                    // While listening, all three are hidden; when idle with no values only
                    // NoValueHeader shows; when idle with values the title and Done button show
                    // instead.
                    NoValueHeader.IsVisible = !ViewModel.IsListening && !ViewModel.HasValues;
                    SelectEntryTitle.IsVisible = !ViewModel.IsListening && ViewModel.HasValues;
                    DoneButton.IsVisible = !ViewModel.IsListening && ViewModel.HasValues;

                    if (ViewModel.IsListening)
                    {
                        // ContinueWith without a scheduler runs on the default task scheduler, so
                        // hiding the faded container is sent back to the main thread.
                        AvailableItemsContainer.FadeTo(0, 300, Easing.CubicOut).ContinueWith((task) =>
                        {

                            try
                            {

                                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                {
                                    AvailableItemsContainer.IsVisible = false;
                                });
                            }
                            catch (Exception exc)
                            {
                                Logging.Error("Error updating ui", exc);
                            }
                        });
                    }
                    else
                    {
                        // Opacity must be restored here because the fade above leaves it at 0, and
                        // the container would otherwise reappear invisible.
                        AvailableItemsContainer.Opacity = 1;
                        AvailableItemsContainer.IsVisible = true;
                        micIndicator.Stop();

                    }
                }
                else if (e.PropertyName == nameof(VoiceLogDataViewModel.SelectedLogProperties))
                {

                    // Picks the number shown in the spoken example: non-glucose types keep 3,
                    // glucose in mg/dL uses 120, and glucose in any other unit uses 40.
                    string exampleText = "3";
                    if (ViewModel.SelectedLogProperties?.Type == LogDataType.BLOOD_GLUCOSE)
                    {

                        if (ViewModel.SelectedLogProperties?.UOM == "mg/dL")
                        {
                            exampleText = "120";
                        }
                        else
                        {
                            exampleText = "40";

                        }
                    }

                    ExampleLabel.Text = string.Format(AppResources.VoiceDataLoggingExample, exampleText);
                    AnimateSelection();


                }
                else if (e.PropertyName == nameof(VoiceLogDataViewModel.LastLoggedProperties))
                {

                    RenderLoggedProperties();

                }
                else if (e.PropertyName == nameof(VoiceLogDataViewModel.RMS))
                {
                    micIndicator.UpdateRMS(ViewModel.RMS);
                }
                else if (e.PropertyName == nameof(VoiceLogDataViewModel.IsDone))
                {

                    // The chained assignment hides both the action buttons and the available
                    // options once done, and shows them again when IsDone goes back to false.
                    ButtonsContainer.IsVisible = AvailableItemsContainer.IsVisible = !ViewModel.IsDone;
                    DoneButtonsContainer.IsVisible = ViewModel.IsDone;
                    // Save starts enabled and is cleared by the first invalid entry found; entries
                    // are only validated when IsDone is true, while a false IsDone puts every
                    // entry back to read-only.
                    SaveButton.IsEnabled = true;
                    SelectEntryTitle.IsVisible = !ViewModel.IsDone && ViewModel.HasValues;

                    if (ViewModel.LogProperties != null && ViewModel.LogProperties.Count > 0)
                    {
                        foreach (View v in LoggedItemsCointainer.Children)
                        {
                            if (v is DataLogEntry)
                            {
                                DataLogEntry entry = (DataLogEntry)v;
                                entry.IsReadOnly = !ViewModel.IsDone;

                                if (ViewModel.IsDone)
                                {
                                    entry.Validate();

                                    if (!entry.IsValid)
                                    {
                                        // Inside this branch IsValid is false, so this disables
                                        // Save; later valid entries do not re-enable it.
                                        SaveButton.IsEnabled = entry.IsValid;
                                    }

                                }

                            }

                        }
                    }
                }
                else if (e.PropertyName == nameof(VoiceLogDataViewModel.HasInternetAccess))
                {

                    NoInternetMessageContainer.IsVisible = !ViewModel.HasInternetAccess;
                    VoiceEntryContainer.IsVisible = ViewModel.HasInternetAccess;
                }
            });
        }

        public override void PageDisappeared()
        {
            base.PageDisappeared();

            // Detaches the handlers attached in RenderLoggedProperties.
            foreach (View v in LoggedItemsCointainer.Children)
            {
                if (v is DataLogEntry)
                {

                    ((DataLogEntry)v).OnChanged -= OnLogEntriesChanged;
                }
            }
        }

        /// <summary>
        /// Turns the spinner 10 degrees per call and wraps at 360, so 355 becomes 5. The result is
        /// ViewModel.ShowSpinner.
        /// </summary>
        protected bool OnTimer()
        {
            Spinner.Rotation = (Spinner.Rotation + 10) % 360;
            return ViewModel.ShowSpinner;
        }


        void RenderLogItemOptions()
        {


            // Builds the option list only once: if the container already has children, later
            // changes to AvailableLogProperties are ignored. Tapping any option runs
            // StartVoiceLoggingCommand.
            if (ViewModel.AvailableLogProperties != null && AvailableItemsContainer.Children.Count == 0)
            {


                foreach (DataLogProperties log in ViewModel.AvailableLogProperties)
                {

                    AvailableItemsContainer.Children.Add(new ItemToLogView(log)
                    {
                        ClickedCommand = ViewModel.StartVoiceLoggingCommand
                    });
                }
            }
        }

        void RenderLoggedProperties()
        {

            // Adds a row for LastLoggedProperties only while LogProperties is non-empty. Its
            // maximum entry length depends on the reading type, and any type other than glucose or
            // insulin uses the step length.
            if (ViewModel.LogProperties != null && ViewModel.LogProperties.Count > 0)
            {
                NoValueHeader.IsVisible = false;
                DoneButton.IsVisible = true;

                var loggedProperties = ViewModel.LastLoggedProperties;
                int unitLength = 0;
                switch (loggedProperties.Type)
                {
                    case LogDataType.BLOOD_GLUCOSE:
                        unitLength = ViewModel.MaxBGUnitLength;
                        break;
                    case LogDataType.INSULIN:
                        unitLength = ViewModel.MaxInsulinUnitLength;
                        break;
                    case LogDataType.STEPS:
                        unitLength = ViewModel.MaxStepUnitLength;
                        break;
                    default:
                        unitLength = ViewModel.MaxStepUnitLength;
                        break;
                }


                DataLogEntry entryToLog = new DataLogEntry()
                {
                    IsReadOnly = true,
                    MaxEntryLength = unitLength,
                    Data = loggedProperties,
                    ValueGetsFocusOnTap = false,
                    Padding = new Thickness(20, 12, 20, 12),
                    ValueKeyboard = Keyboard.Numeric,
                    ShowValue = true
                };

                entryToLog.OnChanged += OnLogEntriesChanged;
                // Inserting at index 0 keeps the newest reading at the top of the list.
                LoggedItemsCointainer.Children.Insert(0, entryToLog);

            }
            else
            {
                DoneButton.IsVisible = false;
                NoValueHeader.IsVisible = true;
            }
        }

        /// <summary>
        /// Recomputes Save availability after any entry edit. The scan stops at the first invalid
        /// entry, so the glucose list may be partial, but the duplicate check below runs only when
        /// every entry was valid.
        /// </summary>
        void OnLogEntriesChanged(object sender, EventArgs args)
        {

            bool allValid = true;
            List<DataLogEntry> bgEntries = new List<DataLogEntry>();

            foreach (View v in LoggedItemsCointainer.Children)
            {
                if (v is DataLogEntry)
                {

                    if (allValid) { allValid = ((DataLogEntry)v).IsValid; }

                    if (!allValid) { break; }
                    if (((DataLogEntry)v).EntryType == LogDataType.BLOOD_GLUCOSE)
                    {

                        bgEntries.Add((DataLogEntry)v);
                    }
                }
            }

            // The & on two bools gives the same result as && here, since both operands are plain
            // values.
            if (bgEntries.Count > 1 & allValid)
            {
                foreach (DataLogEntry bg in bgEntries)
                {

                    foreach (DataLogEntry dup in bgEntries)
                    {
                        // Glucose readings count as duplicates when they share the date, hour and
                        // minute, so 08:15:10 and 08:15:50 on the same day collide. Each pair is
                        // met twice, but the second meeting is skipped because the first one
                        // already set dup.IsValid to false.
                        if (dup.IsValid && dup != bg && dup.DateTime.Date == bg.DateTime.Date)
                        {
                            if (dup.DateTime.Hour == bg.DateTime.Hour && dup.DateTime.Minute == bg.DateTime.Minute)
                            {

                                // Both members of a duplicate pair are marked invalid and show the
                                // error, and allValid turns false.
                                dup.IsValid = bg.IsValid = allValid = false;
                                dup.ShowError(AppResources.LogDataDuplicateBGError);
                                bg.ShowError(AppResources.LogDataDuplicateBGError);
                            }
                        }
                    }


                }


            }


            Device.BeginInvokeOnMainThread(() =>
            {
                // allValid reflects the validity scan and duplicate flagging, so marking
                // duplicates disables Save here.
                SaveButton.IsEnabled = allValid;
            });

        }

        /// <summary>
        /// Fills the selected log's name and unit labels; no animation is run here. Glucose shows
        /// the preferred unit, insulin the insulin units text, and steps an empty unit. Other types
        /// leave the unit label unchanged.
        /// </summary>
        void AnimateSelection()
        {
            // A null selection leaves both labels as they were.
            if (ViewModel.SelectedLogProperties != null)
            {

                SelectLogNameLabel.Text = ViewModel.SelectedLogProperties.DisplayName;
                switch (ViewModel.SelectedLogProperties.Type)
                {
                    case LogDataType.BLOOD_GLUCOSE:
                        SelectLogUnitLabel.Text = ViewModel.PrefferedUnit.ToString();
                        break;
                    case LogDataType.INSULIN:

                        SelectLogUnitLabel.Text = AppResources.LogIndexInsulinUnitsLbl;
                        break;

                    case LogDataType.STEPS:

                        SelectLogUnitLabel.Text = string.Empty;
                        break;
                }
            }
        }
    }
}
