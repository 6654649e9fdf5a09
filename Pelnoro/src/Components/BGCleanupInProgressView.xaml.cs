/*
 * Shows background migration status as a message, a progress label and a progress bar.
 * UpdateStatus switches to the main thread, sets visibility and message text for the given status,
 * then hands off to UpdateProgressBar. UpdateProgressBar hides the bar for Default, and otherwise
 * animates it to the given percentage. Exceptions from the status update are logged rather than
 * rethrown.
 */
using System;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components
{
    public partial class BGCleanupInProgressView : ContentView
    {
        public BGCleanupInProgressView()
        {
            InitializeComponent();
        }

        public void UpdateStatus(MigrationStatusType statusType, double percentage, bool isFhirMigration = false)
        {
            // Touches UI elements, so the work is queued on the main thread whatever thread the
            // caller is on.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    switch (statusType)
                    {
                        case MigrationStatusType.Default:
                            IsVisible = false;
                            break;
                        case MigrationStatusType.OnGoing:
                            IsVisible = true;
                            labelMessage.Text = AppResources.BGMigrationOnGoingMSG;
                            break;
                        case MigrationStatusType.WifiNeeded:
                            IsVisible = true;
                            labelMessage.Text = AppResources.BGMigrationWifiNeededMSG;
                            labelProgress.TextColor = (Color)Application.Current.Resources["Primary3Color"];
                            progressBar.IsVisible = true;
                            labelProgress.Text = AppResources.BGSyncWifiNeeded;
                            labelProgress.TextColor = (Color)Application.Current.Resources["BgPointColor"];
                            break;
                    }

                    // Runs after the switch for every status, so Default also hides the bar here.
                    UpdateProgressBar(statusType, percentage);
                }
                catch (Exception ex)
                {
                    Logging.LogExceptionAndUploadToRaygun("Error in BGCleanupInProgress UpdateStatus", ex);
                }
            });
        }

        /// <summary>
        /// Because this is async void, anything thrown after the await is not caught by the try in
        /// UpdateStatus.
        /// </summary>
        async void UpdateProgressBar(MigrationStatusType bgStatusType, double percentage)
        {
            if (bgStatusType == MigrationStatusType.Default)
            {
                progressBar.IsVisible = false;
                return;
            }
            
            if (bgStatusType == MigrationStatusType.OnGoing)
            {
                labelProgress.TextColor = (Color)Application.Current.Resources["ActivityGraphColor"];
                // Shows one decimal place, e.g. 42.36 is shown as 42.4.
                labelProgress.Text = string.Format(AppResources.BGSyncProgressComplete, Math.Round(percentage, 1));
            }
            progressBar.IsVisible = true;
            // Converts the 0–100 percentage to the 0–1 range the bar uses, e.g. 75 becomes 0.75.
            var progresValue = percentage / 100;
            try
            {
                await progressBar.ProgressTo(progresValue, 500, Easing.Linear);
            }
            catch
            {
                // If the animation fails, the bar jumps straight to the value.
                progressBar.Progress = progresValue;
            }
           
        }
    }
}
