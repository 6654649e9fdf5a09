/*
 * A popup page that builds a column of manual-entry rows (blood glucose, one row per insulin
 * medication or a log-and-track row when site rotation is available, an add-medication row and
 * optional steps) once the view model reports IsReady or a new insulin list. Rows raise focus,
 * unfocus and change events that dim the other rows, slide the intro text away and switch between
 * the microphone and Save buttons. Save collects every valid, non-empty row into DataLogProperties
 * for the view model's LogDataCommand. OnDisappearing copies each row's value into
 * ViewModel.DataLogValues, and the next render reads it back unless IsDataLogged is set.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Pelnoro.Components.Buttons;
using Pelnoro.Components.Data;
using Pelnoro.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LANBEREX.Docstore.Models;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogDataPopup : BDSemiFullPagePopup<LogDataViewModel>
    {

        /// <summary>
        /// Drives SlideUp on a thread-pool thread; it is replaced on each qualifying focus and
        /// disposed when the slide ends or the page disappears.
        /// </summary>
        private Timer slideUpTimer;
        /// <summary>
        /// Remaining height of TextContainer during the slide, reduced 10 units per timer tick down
        /// to 0.
        /// </summary>
        private int textHeight;
        private DataLogEntry activeDataEntry;
        private AddMedicationEntry addMedicationEntry;
        private InsulinLogAndTrackEntry insulinLogAndTrackEntry;
        /// <summary>
        /// Blood glucose row; OnCultureDateTimeFormatChanged writes to it without a null check, so
        /// it is expected to exist once the page has rendered.
        /// </summary>
        private DataLogEntry bgLogEntry;
        private DataLogEntry steps;
        /// <summary>
        /// Holds only the insulin row built most recently by AddInsulinEntry, so earlier insulin
        /// rows are not reached through this field.
        /// </summary>
        private DataLogEntry insulinEntry;

        private LANBEREX.Common.Mobile.Core.Services.Analytics.IAnalyticsService analyticsService
        {
            // Resolved from the IoC registry on every access rather than cached.
            get
            {
                return LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.Services.Analytics.IAnalyticsService>();
            }
        }

        public LogDataPopup()
        {
            InitializeComponent();

            BackgroundColor = Color.Transparent;
            // Gives the base popup class the container it lays out.
            Container = MainContainer;
            IntroLabel.Text = AppResources.LogDataIntroText;

            SaveButton.Text = AppResources.LogDataSaveButton;
            SaveButton.Clicked += OnSaveClicked;
            MicButton.ClickedCommand = ViewModel.GoToVoiceLoggingCommand;

            // change the padding of the close button
            closeContainer.Padding = new Thickness(0, 0, 0, 20);

            // Adjusted Size for iPad Pro 12.9
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                ButtonContainer.HeightRequest = 108;
                ButtonContainer.Padding = new Thickness(20, 8, 20, 20);
            }

            // With site rotation the log-and-track rows replace the plain insulin rows, and both
            // views are moved to grid row 1, the customize view spanning two rows.
            if (ViewModel.IsSiteRotationAvailable)
            {
                Grid.SetRow(InitialView, 1);
                Grid.SetRowSpan(InitialView, 1);
                Grid.SetRow(CustomizeMedicationView, 1);
                Grid.SetRowSpan(CustomizeMedicationView, 2);
            }
        }

        private void UpdateSaveButton(bool isVisible)
        {
            // The microphone and Save buttons are exclusive: exactly one of them is visible.
            MicButton.IsVisible = !isVisible;
            SaveButton.IsVisible = isVisible;
        }

        private async void ResetFocus()
        {
            // Nothing is focused until at least one row has been rendered.
            if (logEntries.Count > 0)
            {
                await Task.Run(() =>
                {
                    double _height = 0.0;

                    // Spins on a background thread while Height is negative or still larger than
                    // the last positive height it recorded, so it exits once the measured height
                    // stops growing; if Height is already 0 it exits at once.
                    while (this.Height < 0 || _height < this.Height)
                    {
                        if (this.Height > 0)
                        {
                            _height = this.Height;
                        }
                    }

                    // Gives layout a further half second before focusing.
                    Thread.Sleep(500);

                    LogEntriesContainer.Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        // Focus must be set on the UI thread, so it is marshalled there;
                        // logEntries[0] is normally the blood glucose row because it is added
                        // first.
                        logEntries[0].ResetFocus();
                    });
                });
            }
        }

        /// <summary>
        /// Rows that take part in saving, focus dimming and Save button state;
        /// InsulinLogAndTrackEntry and AddMedicationEntry rows are never added here.
        /// </summary>
        private List<DataLogEntry> logEntries = new List<DataLogEntry>();

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ResetFocus();

            // Subscribed on every appearance and removed in OnDisappearing, so subscriptions stay
            // paired.
            LANBEREX.Common.Mobile.Core.Services.LocalizeBase.CultureDateTimeFormatChanged += OnCultureDateTimeFormatChanged;
        }

        private void OnCultureDateTimeFormatChanged(object sender, EventArgs e)
        {
            // Every date-bearing row is restamped with the time provider's current time so it is
            // redisplayed in the new culture format.
            var now = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.Services.SystemService.ITimeProvider>().CurrentDateTime;
            bgLogEntry.DateTime = now;
            if(steps != null)
                steps.DateTime = now;
            if(insulinEntry != null)
                insulinEntry.DateTime = now;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Handlers are detached so the disposed rows and the button no longer call into this
            // page.
            SaveButton.Clicked -= OnSaveClicked;

            slideUpTimer?.Dispose();

            logEntries.ForEach(entry =>
            {
                entry.OnFocused -= OnLogEntriesFocused;
                entry.OnUnfocused -= OnLogEntriesUnfocused;
                entry.OnChanged -= OnLogEntriesChanged;
                entry.Dispose();
            });

            // Values are stored by display name, so rows with the same DataTypeName share one key
            // and the last one written wins; an empty value is stored too, which clears any
            // earlier value.
            logEntries.ForEach(entry =>
            {
                if (!ViewModel.DataLogValues.ContainsKey(entry.DataTypeName))
                {
                    ViewModel.DataLogValues.Add(entry.DataTypeName, entry.Value);

                } else
                {
                    ViewModel.DataLogValues[entry.DataTypeName] = entry.Value;
                }
            });

            LANBEREX.Common.Mobile.Core.Services.LocalizeBase.CultureDateTimeFormatChanged -= OnCultureDateTimeFormatChanged;

        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);

            // Property changes can arrive off the UI thread, so all handling is posted to the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (e.PropertyName)
                {
                    case nameof(ViewModel.LogData) when ViewModel.LogData != null:
                        // Matches a row by its display name ignoring case, e.g. a voice result of
                        // type "steps" fills a row named "Steps".
                        var logDataEntry = logEntries.FirstOrDefault(x => x.DataTypeName.ToLower() == ViewModel.LogData.Type.ToLower());
                        if (logDataEntry != null)
                        {
                            logDataEntry.Value = ViewModel.LogData.Value;
                            logDataEntry.SetFocus();
                        }
                        //hide voice view after loaing the data in the logs
                        VoiceLogView.IsVisible = false;
                        InitialView.IsVisible = true;
                        break;

                    case nameof(ViewModel.UserInsulinList):
                        // render log entries onReady (after all async calls have been completed)
                        RenderLogEntries(updateInsulinList: true);

                        break;

                    case nameof(ViewModel.IsReady):
                        // Builds rows only if none exist yet, so repeated IsReady notifications do
                        // not duplicate them.
                        RenderLogEntries();
                        break;
                }
            });
        }

        private string GetMedicationValueWithCultureSpecificDecimalSeparator(string medicationType)
        {
            var value = string.Empty;
            // No value is restored after data has been logged; otherwise the stored value for that
            // row name is used when present.
            var dataValue = ViewModel.IsDataLogged ? string.Empty : ViewModel.DataLogValues.ContainsKey(medicationType) ? ViewModel.DataLogValues[medicationType] : string.Empty;
            if (!string.IsNullOrEmpty(dataValue))
            {
                var cultureInfo = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.ILocalize>().GetCurrentCultureInfo();
                // Parses the stored text and reformats it with the current culture, e.g. 5.5
                // becomes "5,5" under a culture whose decimal separator is a comma.
                dataValue.TryGetCultureSpecificDecimalSeparator(out double validDouble, cultureInfo);
                return validDouble.ToString(cultureInfo); ;
            }
            return value;
        }

        private void RenderLogEntries(bool updateInsulinList = false)
        {
            if (updateInsulinList)
            {
                // Both the visual children and the tracking list are cleared so the following
                // guard allows a full rebuild.
                LogEntriesContainer.Children.Clear();
                logEntries.Clear();
            }

            var ldOutageStatus = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<LANBEREX.IDM.Mobile.Config.IConfigBuilder>().LdOutageStatus;
            var personalDataService = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<LANBEREX.IDM.Mobile.Services.Data.IPersonalDataService>();

            var minTargetBG = personalDataService.GetMinBG();
            var maxTargetBG = personalDataService.GetMaxBG();

            // only render after ViewModel data is ready, avoid race conditionless
            if (ViewModel.IsReady && logEntries.Count == 0)
            {
                // Rows are built only when the outage client is initialized or has a cached
                // variation, and only when both target glucose limits exist; otherwise the page
                // stays empty.
                if (ldOutageStatus.IsLdClientInitialized || ldOutageStatus.IsLdHasCachedVariation)
                {
                    if (minTargetBG != null && maxTargetBG != null)
                    {
                        // Row order in the container is blood glucose, insulin rows,
                        // add-medication row, then steps.
                        AddBloodGlucoseEntry();
                        if (ViewModel.UserInsulinList != null && ViewModel.IsInsulinLogEnabled)
                        {
                            if (ViewModel.IsSiteRotationAvailable)
                            {
                                foreach (var item in ViewModel.UserInsulinList)
                                {
                                    InsulinLogAndTrackEntry(item);
                                }
                            }
                            else
                            {
                                foreach (var item in ViewModel.UserInsulinList)
                                {
                                    AddInsulinEntry(item);
                                }
                            }
                        }

                        // This is added after the insulin entries. AddInsulinEntry inserts before
                        // it using IndexOf, and appends at the end when it is absent.
                        AddMedicationEntry();

                        // Steps need both the feature switch and availability; otherwise any
                        // existing steps row is taken out.
                        if (ViewModel.AreStepsEnabled && ViewModel.IsStepsAvailable)
                        {
                            AddManualStepsEntry();
                        }
                        else
                        {
                            RemoveManualStepsEntry();
                        }

                        //Update Save button here for non outage scenario voice login data
                        UpdateSaveButton(logEntries.Any(x => !string.IsNullOrEmpty(x.Value)));
                    }
                }
            }
        }

        private void AddBloodGlucoseEntry()
        {
            var bgLabel = AppResources.LogDataBloodSugar;
            bgLogEntry = new DataLogEntry
            {
                MaxEntryLength = 4,
                DataTypeName = bgLabel,
                ValueGetsFocusOnTap = false,
                DataUnit = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<LANBEREX.IDM.Mobile.Services.Data.IPersonalDataService>().GetUserPreferredBGUnit().ToString(),
                Padding = new Thickness(20, 12, 20, 12),
                EntryType = LogDataType.BLOOD_GLUCOSE,
                ValueKeyboard = Keyboard.Numeric,
                Value = GetMedicationValueWithCultureSpecificDecimalSeparator(bgLabel),
                ShowValue = !ViewModel.IsDataLogged && ViewModel.DataLogValues.ContainsKey(bgLabel) && ViewModel.DataLogValues[bgLabel] != string.Empty,
                DateTime = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.Services.SystemService.ITimeProvider>().CurrentDateTime,
                AutomationId = "BGLogEntry"
            };
             
            bgLogEntry.OnFocused += OnLogEntriesFocused;
            bgLogEntry.OnUnfocused += OnLogEntriesUnfocused;
            bgLogEntry.OnChanged += OnLogEntriesChanged;
            bgLogEntry.SetDataEntryAutomationId("BGDataLogEntry");
            bgLogEntry.SetDataUnitLabelAutomationId("BGDataUnitLabel");

            // The row is tracked in logEntries even when glucose logging is unavailable and the
            // row is not displayed.
            if (ViewModel.IsBGLoggingAvailable)
            {
                LogEntriesContainer.Children.Add(bgLogEntry);
            }

            if (!logEntries.Contains(bgLogEntry))
            {
                logEntries.Add(bgLogEntry);
            }
        }

        private void AddInsulinEntry(IdmMedication med)
        {
            // A medication already shown, matched by Id, is not added twice.
            if (logEntries.FirstOrDefault(x => x.EntryId == med.Id) != null)
            {
                return;
            }

            insulinEntry = new DataLogEntry
            {
                MaxEntryLength = 5,
                DataTypeName = med.TranslateName(),
                ValueGetsFocusOnTap = false,
                DataUnit = AppResources.LogDataInsulinUnit,
                Padding = new Thickness(20, 12, 20, 12),
                EntryType = LogDataType.INSULIN,
                EntryId = med.Id,
                Value = GetMedicationValueWithCultureSpecificDecimalSeparator(med.TranslateName()),
                ShowValue = !ViewModel.IsDataLogged && ViewModel.DataLogValues.ContainsKey(med.TranslateName()) && ViewModel.DataLogValues[med.TranslateName()] != string.Empty,
                ValueKeyboard = Keyboard.Numeric,
                DateTime = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.Services.SystemService.ITimeProvider>().CurrentDateTime,
                AutomationId = "InsulinEntry"
            };
            insulinEntry.OnFocused += OnLogEntriesFocused;
            insulinEntry.OnUnfocused += OnLogEntriesUnfocused;
            insulinEntry.OnChanged += OnLogEntriesChanged;

            insulinEntry.SetDataEntryAutomationId("InsulinDataLogEntry");
            insulinEntry.SetDataUnitLabelAutomationId("InsulinDataUnitLabel");

            // New insulin rows go just above the add-medication row. On the initial render this
            // entry is not in the container yet, so IndexOf is -1 and the row is appended instead.
            var insertionIndex = LogEntriesContainer.Children.IndexOf(addMedicationEntry);
            if (insertionIndex < 0)
                insertionIndex = LogEntriesContainer.Children.Count;

            // The row is tracked for saving whether or not it is displayed.
            if (ViewModel.IsInsulinLogEnabled)
            {
                LogEntriesContainer.Children.Insert(insertionIndex, insulinEntry);
            }
            logEntries.Add(insulinEntry);
        }

        private void AddMedicationEntry()
        {
            addMedicationEntry = new AddMedicationEntry
            {
                Padding = new Thickness(20, 24, 20, 12)
            };

            // The row is created every time, but it is displayed and wired to the add-medication
            // command only when insulin logging is enabled.
            if (ViewModel.IsInsulinLogEnabled)
            {
                LogEntriesContainer.Children.Add(addMedicationEntry);
                addMedicationEntry.ClickedCommand = ViewModel.ShowAddMedicationCommand;
            }
        }

        /// <summary>
        /// Builds a log-and-track row for one medication; it is added only to the container, so
        /// OnSaveClicked and focus dimming do not see it.
        /// </summary>
        private void InsulinLogAndTrackEntry(IdmMedication med)
        {
            insulinLogAndTrackEntry = new InsulinLogAndTrackEntry(med)
            {
                Padding = new Thickness(20, 24, 20, 12)
            };

            if (ViewModel.IsInsulinLogEnabled)
            {
                LogEntriesContainer.Children.Add(insulinLogAndTrackEntry);
            }
        }

        private void AddManualStepsEntry()
        {
            var stepsLabel = AppResources.Steps;
            steps = new DataLogEntry
            {
                MaxEntryLength = 5,
                DataTypeName = stepsLabel,
                ValueGetsFocusOnTap = false,
                DataUnit = AppResources.StepsUnit,
                Padding = new Thickness(20, 12, 20, 12),
                EntryType = LogDataType.STEPS,
                ValueKeyboard = Keyboard.Numeric,
                Value = GetMedicationValueWithCultureSpecificDecimalSeparator(stepsLabel),
                ShowValue = !ViewModel.IsDataLogged && ViewModel.DataLogValues.ContainsKey(stepsLabel) && ViewModel.DataLogValues[stepsLabel] != string.Empty,
                DateTime = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<LANBEREX.Common.Mobile.Core.Services.SystemService.ITimeProvider>().CurrentDateTime,
                AutomationId = "StepsEntry"
            };
            steps.OnFocused += OnLogEntriesFocused;
            steps.OnUnfocused += OnLogEntriesUnfocused;
            steps.OnChanged += OnLogEntriesChanged;

            steps.SetDataEntryAutomationId("StepsDataLogEntry");
            steps.SetDataUnitLabelAutomationId("StepsDataUnitLabel");

            // The row is built and subscribed before this check; if a steps row is already tracked
            // the new one is neither shown nor tracked.
            if (logEntries.FirstOrDefault(x => x.EntryType == LogDataType.STEPS) != null)
            {
                return;
            }

            if (ViewModel.IsStepsAvailable)
            {
                LogEntriesContainer.Children.Add(steps);
            }

            logEntries.Add(steps);
        }

        private void RemoveManualStepsEntry()
        {
            // Removes the tracked steps row from the list and the container; it is not disposed or
            // unsubscribed here.
            var stepsEntry = logEntries.FirstOrDefault(x => x.EntryType == LogDataType.STEPS);
            if (stepsEntry == null)
                return;

            logEntries.Remove(stepsEntry);
            LogEntriesContainer.Children.Remove(stepsEntry);
        }

        private void SaveUserMedication(object sender, List<string> e)
        {
            // Passes the selected medication list straight to the view model command.
            ViewModel.SaveUserMedicationListCommand.Execute(e);
        }

        private void OnSaveClicked(object sender, EventArgs args)
        {
            var dataList = new List<DataLogProperties>();

            foreach (var dle in logEntries)
            {
                // Only rows that are valid and have text are sent; invalid or empty rows are left
                // untouched.
                if (dle.IsValid && !string.IsNullOrEmpty(dle.Value))
                {
                    var dlp = new DataLogProperties
                    {
                        Type = dle.EntryType,
                        Value = dle.Value,
                        DateTime = dle.DateTime,
                    };
                    // Insulin rows carry the medication Id so the view model can tell which
                    // medication the dose belongs to.
                    if (dle.EntryType == LogDataType.INSULIN)
                    {
                        dlp.Id = dle.EntryId;
                    }

                    dataList.Add(dlp);

                    // Sent rows are cleared and restamped with the device clock, not the time
                    // provider used when the rows were built.
                    dle.Value = string.Empty;
                    dle.DateTime = DateTime.Now;
                }
            }

            // Example: glucose "120" valid and steps empty gives one item, which is logged before
            // DoneCommand runs; with no items neither command runs.
            if (dataList.Count > 0)
            {
                ViewModel.LogDataCommand.Execute(dataList);
                ViewModel.DoneCommand.Execute(null);
            }
        }

        private void OnLogEntriesFocused(object sender, EventArgs args)
        {
            activeDataEntry = (DataLogEntry)sender;

            // The intro text collapses only the first time; after the slide it is hidden, so later
            // focus changes skip this.
            if (TextContainer.IsVisible && TextContainer.Height > 0)
            {
                textHeight = (int)TextContainer.Height;
                slideUpTimer?.Dispose();
                TextContainer.FadeTo(0, 300);
                // Starts after 50 ms and ticks every 20 ms; e.g. a height of 95 reaches 0 after
                // ten ticks, and the next tick stops the timer.
                slideUpTimer = new Timer(SlideUp, null, 50, 20);
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                logEntries?.ForEach(entry =>
                {
                    if (entry != sender)
                    {
                        entry.Opacity = 0.6;
                    }
                });
                if (addMedicationEntry != null)
                {
                    addMedicationEntry.Opacity = 0.6;
                }
                // Halves the bottom padding while a row is being edited; OnLogEntriesUnfocused
                // sets it back to 32.
                MainGrid.Padding = new Thickness(0, 0, 0, 16);
            });
        }

        /// <summary>
        /// Timer callback on a thread-pool thread, so every change to the view is posted to the
        /// main thread.
        /// </summary>
        private void SlideUp(object timer)
        {
            if (textHeight > 0)
            {
                textHeight -= 10;

                // Clamps the last step so HeightRequest never goes negative, e.g. 5 becomes 0
                // rather than -5.
                if (textHeight < 0)
                    textHeight = 0;

                Device.BeginInvokeOnMainThread(() =>
                {
                    TextContainer.HeightRequest = textHeight;
                });
            }
            else
            {
                // Called once the height reaches 0, stopping further ticks before the text is
                // hidden.
                slideUpTimer?.Dispose();
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (TextContainer != null)
                        TextContainer.IsVisible = false;
                });
            }
        }

        private void OnLogEntriesUnfocused(object sender, EventArgs args)
        {
            // When focus moves straight to another row, that row already reports focus and nothing
            // is reset.
            var dataLogEntriesList = logEntries.Where(dle => dle.HasFocus).ToList();

            if (dataLogEntriesList.Count == 0)
            {
                // The event names the row that lost focus last.
                analyticsService.TrackEventInBackground("My Data - Log Data", new Dictionary<string, string>
                {
                    { "Logging Type" , (sender as DataLogEntry).DataTypeName }
                });
                Device.BeginInvokeOnMainThread(() =>
                {
                    logEntries?.ForEach(entry =>
                        {
                            entry.Opacity = 1;
                        });
                    addMedicationEntry.Opacity = 1;
                    MainGrid.Padding = new Thickness(0, 0, 0, 32);
                });
            }
        }

        private void OnLogEntriesChanged(object sender, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Ends false if any row holding text is invalid; empty rows are ignored.
                bool hasFocus = true;
                foreach (var dataLogEntry in logEntries)
                {
                    if (!string.IsNullOrEmpty(dataLogEntry.Value))
                    {
                        if (!dataLogEntry.IsValid)
                            hasFocus = false;
                    }
                }
                var anyValue = logEntries.Any(entry => !string.IsNullOrEmpty(entry.Value));
                // No text in any row brings back the microphone button.
                if (!anyValue)
                {
                    UpdateSaveButton(false);
                    SaveButton.Opacity = 1;
                    return;
                }

                if (!hasFocus)
                {
                    // Invalid text keeps Save visible but disabled and half transparent.
                    UpdateSaveButton(true);
                    SaveButton.IsEnabled = false;
                    SaveButton.Opacity = 0.5;
                    return;
                }
                SaveButton.Opacity = 1;
                UpdateSaveButton(true);
                SaveButton.IsEnabled = true;
            });
        }

        private async void ShowCustomizeMedicationView(object sender, EventArgs args)
        {
            analyticsService.TrackEventInBackground("Edit Pencil - Clicked");
            // The medication list is loaded before the customize view is shown.
            await ViewModel.GetCustomizeMedicationList();

            CustomizeMedicationView.IsVisible = true;
            LogEntriesScrollView.IsVisible = false;
            InitialView.IsVisible = false;
            ButtonContainer.IsVisible = false;
            ActionButton.IsVisible = false;
        }

        private void OnCustomizationComplete(object sender, EventArgs args)
        {
            // customization done. Render log entries with any updated insulin list
            RenderLogEntries(true);

            CustomizeMedicationView.IsVisible = false;
            InitialView.IsVisible = true;
            ButtonContainer.IsVisible = true;
            ActionButton.IsVisible = true;
            LogEntriesScrollView.IsVisible = true;
        }

        private void OnCustomizeListImageChange(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to changes of the image source, and only to file-based sources.
            if (e.PropertyName != BDImageButton.SourceProperty.PropertyName)
                return;

            var bdImageButton = sender as BDImageButton;

            if ((!(bdImageButton.Source is FileImageSource)))
                return;

            // The add icon gets the accent tint; any other file gets the primary tint.
            if ((bdImageButton.Source as FileImageSource).File == "md_add.svg")
            {
                bdImageButton.TintColor = (Color)Application.Current.Resources["Accent12Color"];
            }
            else
            {
                bdImageButton.TintColor = (Color)Application.Current.Resources["Primary3Color"];
            }
        }

        /// <summary>
        /// Supplies the base popup with its action button, an edit icon that opens the customize
        /// medication view.
        /// </summary>
        protected override BDImageButton GetActionButton()
        {
            var showCustomizeMedicationViewButton = new BDImageButton
            {
                Source = "icon_edit.svg",
                WidthRequest = 20,
                HeightRequest = 20,
                Padding = new Thickness(0, 0, 0, 16),
                TintColor = (Color)Application.Current.Resources["Accent12Color"],
                AutomationId = "CommandButton",
            };

            showCustomizeMedicationViewButton.Clicked += ShowCustomizeMedicationView;

            return showCustomizeMedicationViewButton;
        }
    }
}
