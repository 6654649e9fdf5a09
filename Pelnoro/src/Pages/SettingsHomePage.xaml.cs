/*
 * Settings page code-behind bound to SettingsHomeViewModel through its generic base page. It shows
 * the bottom nav and floating button, and refreshes settings on each appearance in verbose mode.
 * It reacts to two view-model properties: the page is disabled while DisableMainUI is set or a
 * logout runs, and a spinner shows during logout.
 */
using System.ComponentModel;
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsHomePage : BDContentPage<SettingsHomeViewModel>
    {
        public SettingsHomePage() : base(false, Color.White, false)
        {
            InitializeComponent();
            // SubOnboardingTray exists only after InitializeComponent; its visibility is read once
            // here, so later changes leave the inset alone.
            UseSafeAreaInset = !SubOnboardingTray.IsVisible;
            ShowBottomNav = true;
            ContainerView = list;
            DisplayFloatingButton();
        }

        protected override void OnAppearing()
        {
            if (ViewModel.IsVerboseMode())
            {
                ViewModel.RefreshSettingsSource();
            }
            base.OnAppearing();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            if (e.PropertyName == nameof(ViewModel.DisableMainUI))
            {
                // Property changes may come from a background thread, so the UI update is queued
                // on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsEnabled = !ViewModel.DisableMainUI;
                });
            }
            else if (e.PropertyName == nameof(ViewModel.IsLoggingOut))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsSpinnerShowing = ViewModel.IsLoggingOut;
                    IsEnabled = !ViewModel.IsLoggingOut;
                });
            }
        }
    }
}
