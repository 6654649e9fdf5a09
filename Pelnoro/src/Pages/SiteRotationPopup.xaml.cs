/*
 * A popup page where the user picks an injection site on a body image and logs a value for it. The
 * constructor sizes the selector image to the screen, wires the buttons to view-model commands and
 * starts both save buttons disabled. After that, view-model property changes drive the page: each
 * one is moved to the main thread and handled by property name, updating save-button state, tip
 * text, the top-left icon and the dismissable alert frame. OnAppearing and OnDisappearing attach
 * and detach the view model and a culture event as a pair. UpdateSelectedSiteText awaits a
 * medication lookup and drops its result if the selection changed meanwhile.
 */
using System;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Model.Client;
using LANBEREX.IDM.Mobile.Model.Logging;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Branding.Strings;
using Pelnoro.Components.Data;
using Pelnoro.Pages.ValueConverters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiteRotationPopup : BDSemiFullPagePopup<LANBEREX.IDM.Mobile.ViewModel.Data.SiteRotationViewModel>
    {
        /// <summary>
        /// Makes the ARM alert appear at most once per popup instance; it is set only when the
        /// alert is actually shown.
        /// </summary>
        private bool hasBackArmAlertDisplayed = false;
        private bool isNodeSelected = false;

        public SiteRotationPopup()
        {
            InitializeComponent();
            logEntry.SetDataEntryAutomationId("SiteRotationDataEntry");
            logEntry.SetDataUnitLabelAutomationId("SiteRotationDataUnitLabel");
            HasKeyboardOffset = false;
            this.Container = MainContainer;

            // Native size of the body image; only their ratio matters, since both are multiplied
            // by the same scale factor below.
            double imageWidth = 173;
            double imageHeight = 499;

            //Get maximum height and width available for the image
            double availableHeight = Application.Current.MainPage.Height / 3;
            // The image may use a third of the page height and the full page width.
            double availableWidth = Application.Current.MainPage.Width;

            //Calculate possible sizes of the image if we limit the dimension
            double scaleFactor = 1;

            // The test below keeps the smaller of the two scales, so the image fits both limits.
            // Example: page 1200x400 gives availableHeight 400, heightBasedScale ≈ 0.80 and
            // widthBasedScale ≈ 2.31. Then 499 * 2.31 ≈ 1153 is not below 400, so the height scale
            // wins and the image is about 139x400.
            double heightBasedScale = availableHeight / imageHeight;
            double widthBasedScale = availableWidth / imageWidth;

            //Use the dimension of which the image is considerably larger
            if ((imageHeight * widthBasedScale) < availableHeight)
                scaleFactor = widthBasedScale;
            else
                scaleFactor = heightBasedScale;

            SiteRotationSelector.WidthRequest = imageWidth * scaleFactor;
            SiteRotationSelector.HeightRequest = imageHeight * scaleFactor;

            // Both save buttons run the same command. siteSaveBtn sits in saveFrame, and btnSave
            // is shown in its place when no site is selected.
            siteSaveBtn.Command = ViewModel.SaveCommand;
            btnSave.Command = ViewModel.SaveCommand;
            btnDismiss.Command = ViewModel.DismissArmAlertCommand;
            EnableSaveButton(false, siteSaveBtn);
            EnableSaveButton(false, btnSave);
        }

        protected override void OnSwiped(object sender, EventArgs args)
        {
            // A swipe behaves the same as the back button.
            ViewModel.BackButtonCommand.Execute(null);
        }

        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property changes may arrive off the UI thread, so all control updates are queued to
            // the main thread. isValid is read when the queued action runs, not when the event
            // fires.
            Device.BeginInvokeOnMainThread(() =>
            {
                // A value counts only if the entry reports it valid and it is not empty.
                var isValid = logEntry.IsValid && !string.IsNullOrEmpty(logEntry.Value);

                switch (e.PropertyName)
                {
                    case nameof(ViewModel.IsValueUpdated):
                        // Both buttons are enabled when the value is updated, valid and units and
                        // site are available. If units or site are missing, only btnSave is
                        // enabled. Anything else disables both.
                        if (ViewModel.IsValueUpdated && isValid && ViewModel.AreUnitsAndSiteAvailable)
                        {
                            EnableSaveButton(true, siteSaveBtn);
                            EnableSaveButton(true, btnSave);
                        }
                        else if (ViewModel.IsValueUpdated && isValid)
                        {
                            EnableSaveButton(false, siteSaveBtn);
                            EnableSaveButton(true, btnSave);
                        }
                        else
                        {
                            EnableSaveButton(false, siteSaveBtn);
                            EnableSaveButton(false, btnSave);
                        }
                        break;
                    case nameof(ViewModel.SelectedSite):

                        // The save-button rule is re-applied after a site change, because the
                        // selection also affects which save control is visible.
                        UpdateSelectedSiteText();

                        if (saveFrame != null)
                        {
                            // saveFrame and btnSave are shown as opposites of each other; a
                            // selected site shows the frame.
                            saveFrame.IsVisible = ViewModel?.SelectedSite != null;
                            btnSave.IsVisible = !saveFrame.IsVisible;

                            // RaiseChild draws the frame above the other grid children.
                            if (saveFrame.IsVisible)
                                gridLayout.RaiseChild(saveFrame);
                        }

                        // Selecting a site while no value has been entered yet moves focus to the
                        // entry.
                        if (ViewModel.SelectedSite != null && string.IsNullOrEmpty(ViewModel.Value))
                            logEntry.SetFocus(false);

                        if (ViewModel.IsValueUpdated && isValid && ViewModel.AreUnitsAndSiteAvailable)
                        {
                            EnableSaveButton(true, siteSaveBtn);
                            EnableSaveButton(true, btnSave);
                        }
                        else if (ViewModel.IsValueUpdated && isValid)
                        {
                            EnableSaveButton(false, siteSaveBtn);
                            EnableSaveButton(true, btnSave);
                        }
                        else
                        {
                            EnableSaveButton(false, siteSaveBtn);
                            EnableSaveButton(false, btnSave);
                        }
                        break;
                    case nameof(ViewModel.IsSaving):
                        // While saving, both save controls are hidden and the entry stops taking
                        // input, so no second save can be tapped. Nothing in this handler restores
                        // them when IsSaving turns false.
                        if (ViewModel.IsSaving)
                        {
                            saveFrame.IsVisible = false;
                            btnSave.IsVisible = false;
                            logEntry.InputTransparent = true;
                        }
                        break;
                    case nameof(ViewModel.DidDismissArmAlert):
                        if (ViewModel.DidDismissArmAlert)
                            dismissFrame.IsVisible = false;
                        break;
                    case nameof(ViewModel.SelectedGroup):
                        if (ViewModel.SelectedGroup == null)
                        {
                            // A null group means the whole-body view, so the top-left button
                            // closes the popup and shows the general tip.
                            TopLeftButton.Source = "icon_close.svg";
                            SiteTipLbl.Text = AppResources.SiteRotationTip;
                            AutomationProperties.SetName(TopLeftButton, "CloseButton");
                        }
                        else
                        {
                            if(TopLeftButton != null)
                            {
                                TopLeftButton.Source = null;
                                TopLeftButton.Source = "md_arrow_back.svg";
                            }
                            SiteTipLbl.Text = AppResources.SiteRotationTipZoomed;
                            AutomationProperties.SetName(TopLeftButton, "BackArrowButton");
                            // The alert appears only the first time the ARM group is selected with
                            // country "DE". Any later selection, including ARM again, takes the
                            // else branch and hides it.
                            if (!hasBackArmAlertDisplayed && ViewModel.SelectedGroup.Id == SiteGroupId.ARM)
                            {
                                if (ViewModel.Country.Equals("DE"))
                                {
                                    ShowHideDismissFrame(true);
                                    hasBackArmAlertDisplayed = true;
                                }
                            }
                            else
                            {
                                ShowHideDismissFrame(false);
                            }
                        }

                        break;
                    case nameof(ViewModel.SubSelectedGroup):

                        if (ViewModel.SubSelectedGroup != null)
                        {
                            // The tip is built from three resources. The middle one is looked up
                            // by the key "SiteRotation" followed by the sub-group id.
                            SiteTipLbl.Text = AppResources.SelectForSiteRotation + AppResources.ResourceManager.GetString($"SiteRotation{ViewModel.SubSelectedGroup.Id}", AppResources.Culture) + AppResources.SiteForSiteRotation;
                        }
                        else
                        {
                            SiteTipLbl.Text = AppResources.SiteRotationTip;
                        }

                        break;
                    case nameof(ViewModel.DataTypeName):
                        logEntry.DataTypeName = ViewModel.DataTypeName;
                        break;
                    case nameof(ViewModel.AreUnitsAndSiteAvailable):
                        // Once units or site become unavailable, an alert that is still visible is
                        // hidden.
                        if (dismissFrame.IsVisible && !ViewModel.AreUnitsAndSiteAvailable)
                           ShowHideDismissFrame(false);
                        break;
                }

            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reset each time the page appears.
            ViewModel.IsFromDashboard = false;
            ViewModel.CanvasBackgroundColor = (Color)Application.Current.Resources["WhiteColor"];
            // The selector gets the view model here and has it cleared to null in OnDisappearing.
            SiteRotationSelector.RegisterViewModel(ViewModel);
            // The event is reached through the type, so the subscription keeps this page
            // referenced until the matching removal in OnDisappearing runs.
            LocalizeBase.CultureDateTimeFormatChanged += OnCultureDateTimeFormatChanged;
        }

        private void OnCultureDateTimeFormatChanged(object sender, EventArgs e)
        {
            // When the culture's date format changes, the entry's date time is reset to the
            // current time from the time provider.
            logEntry.DateTime = IoCRegistry.Locate<ITimeProvider>().CurrentDateTime;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            SiteRotationSelector.RegisterViewModel(null);
            LocalizeBase.CultureDateTimeFormatChanged -= OnCultureDateTimeFormatChanged;
        }

        protected async void UpdateSelectedSiteText()
        {
            // Without a selected site, both labels are cleared.
            if (ViewModel.SelectedSite == null)
            {
                siteLocationLabel.Text = "";
                lastInjectionLabel.Text = "";

            }

            if (ViewModel.SelectedSite != null)
            {
                // The resource key is "SiteRotation" followed by the site's name.
                siteLocationLabel.Text = AppResources.ResourceManager.GetString($"SiteRotation{ViewModel.SelectedSite.Site.ToString()}", AppResources.Culture);
                // The lookup uses the site and the historical site of its parent group. A null
                // result means no earlier injection there.
                var dose = ViewModel.GetLastDoesForSite(ViewModel.SelectedSite.Site, ViewModel.SelectedSite.ParentGroup.HistoricalSite);
                if (dose == null)
                {
                    lastInjectionLabel.Text = AppResources.SiteRotationNoInjections;
                }
                else
                {
                    // The site is captured before the await. If the selection differs by reference
                    // afterwards, the result is dropped, so a slow lookup cannot overwrite labels
                    // for a newer site.
                    var selectedSite = ViewModel.SelectedSite;
                    var medicationName = await ViewModel.GetMedicationName(dose.MedicationId);
                    if (ViewModel.SelectedSite != selectedSite)
                        return;
                    // Format arguments in order: medication name, dosage, insulin unit label,
                    // translated date and lower-cased translated time.
                    lastInjectionLabel.Text = string.Format(AppResources.SiteRotationLastInjectionInfo, medicationName, dose.Dosage.Value, AppResources.LogDataInsulinUnit, dose.TimeStamp.Value.TranslateDate(), dose.TimeStamp.Value.TranslateTime().ToLower());
                    siteLocationLabel.Text = AppResources.ResourceManager.GetString($"SiteRotation{selectedSite.Site.ToString()}", AppResources.Culture);
                }
            }
        }

        protected override void OnTouchEffectAction(object sender, EventArgs args)
        {
            // A tap on the touch effect runs the back command.
            ViewModel.BackButtonCommand.Execute(null);
        }

        /// <summary>
        /// Focusing an entry hides the alert frame.
        /// </summary>
        private void OnLogEntriesFocused(object sender, EventArgs e)
        {
            (sender as DataLogEntry).SetFocus(false);
            ShowHideDismissFrame(false);
        }

        private void OnLogEntriesUnfocused(object sender, EventArgs e)
        {
            var senderEntry = (sender as DataLogEntry);
            // The entry's date time is copied into the view model before the entry loses focus.
            ViewModel.DateTime = senderEntry.DateTime;
            senderEntry.Unfocus();
            ShowHideDismissFrame(false);
        }

        /// <summary>
        /// Colors come from application resources. Enabled uses the primary color with white text,
        /// and disabled uses grays.
        /// </summary>
        private void EnableSaveButton(bool isEnabled, Components.Buttons.PrimaryButton button)
        {
            if (isEnabled)
            {
                button.BackgroundColor = (Color)Application.Current.Resources["Primary1Color"];
                button.TextColor = (Color)Application.Current.Resources["WhiteColor"];
            }
            else
            {
                button.BackgroundColor = (Color)Application.Current.Resources["Gray2Color"];
                button.TextColor = (Color)Application.Current.Resources["Gray1Color"];
            }

            button.IsEnabled = isEnabled;
        }

        private void OnNodeSelected(object sender, EventArgs e)
        {
            isNodeSelected = true;
        }

        /// <summary>
        /// The hardware back button goes through the same back command and hides the alert.
        /// Returning true stops the platform's default back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            OnTouchEffectAction(null, null);
            dismissFrame.IsVisible = false;
            return true;
        }

        /// <summary>
        /// Passes node lookup through to the body selector control.
        /// </summary>
        public Components.Data.Model.NodeData GetSiteRotationSelectorNode(string nodeId)
        {
            return SiteRotationSelector.GetNodeData(nodeId);
        }

        public void ZoomInSiteRotationBody(InjectionSiteGroup group)
        {
            SiteRotationSelector.ZoomIn(group);
        }

        public void ZoomOutSiteRotationBody()
        {
            SiteRotationSelector.ZoomOut();
        }

        /// <summary>
        /// RaiseChild runs even when hiding, so the frame stays on top of the grid's children.
        /// </summary>
        private void ShowHideDismissFrame(bool val)
        {
            dismissFrame.IsVisible = val;
            gridLayout.RaiseChild(dismissFrame);
        }
    }
}
