/*
 * Drives a sign-in sync page that opens with a spinner and a hidden main container, then reacts to
 * the view model's SyncPercent changes. Once any non-negative percentage arrives, the spinner
 * gives way to the container. At 0.99 or above, the progress bar switches to a completion icon and
 * pulses, then is hidden and the spinner returns. The back button is swallowed so the page cannot
 * be left.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Utils;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components.Goals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthPage : BDContentPage<AuthViewModel>
    {
        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);

            // UI elements are only touched inside main-thread callbacks.
            Device.BeginInvokeOnMainThread(() => {
                if (e.PropertyName == nameof(ViewModel.SyncPercent))
                {
                    // A value of 0.0 already counts as sync having started and reveals the
                    // container.
                    if(ViewModel.SyncPercent >= 0.0)
                    {
                        Device.BeginInvokeOnMainThread(() => {
                            IsSpinnerShowing = false;
                            MainContainer.IsVisible = true;
                        });
                    }
                    // 0.99 is treated as finished, so 0.995 or 1.0 takes this path while 0.98 does
                    // not.
                    if (ViewModel.SyncPercent >= 0.99)
                    {
                        progressBar.SvgSource = "BD.IDM.Mobile.Resources.icon_thumbs_up.svg";
                        progressBar.SvgTintColor = GoalTracker.DefaultProgressColor;
                        // The continuation is not bound to the UI thread, hence the second marshal
                        // before hiding the bar.
                        AnimateProgressComplete(5).ContinueWith((task) => {
                            Device.BeginInvokeOnMainThread(() => {
                                progressBar.IsVisible = false;
                                IsSpinnerShowing = true;
                            });
                        });
                        progressBar.PercentComplete = ViewModel.SyncPercent;
                    }
                }
            });
        }

        /// <summary>
        /// Each loop takes about 1.75 s (250 ms wait plus two 750 ms fades), so 5 loops last
        /// roughly 8.75 s; opacity is reset to 1.0 even if a fade throws.
        /// </summary>
        private async Task AnimateProgressComplete(int maxLoops)
        {
            // Show something is happening.
            try
            {
                for (int i = 0; i < maxLoops; i++)
                {
                    await Task.Delay(250);
                    await progressBar.FadeTo(0.1, 750, Easing.CubicInOut);
                    await progressBar.FadeTo(1.0, 750, Easing.CubicInOut);
                }
            }
            catch
            {
                // Don't care
            }
            progressBar.Opacity = 1.0;
        }

        protected override bool OnBackButtonPressed() => true;

        /// <summary>
        /// Starts in the spinner state with the container hidden until the first SyncPercent
        /// update.
        /// </summary>
        public AuthPage() : base(showTopNav: false, Color.White, topMarginForFullPage: false)
        {
            InitializeComponent();
            progressBar.StrokeWidth = 20;
            IsSpinnerShowing = true;
            this.MainContainer.IsVisible = false;
        }
    }
}
