/*
 * Binds the page to its view model, shows a spinner while the model is not ready, and blocks the
 * hardware back button.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegionSelectionPage : BDContentPage<RegionSelectionViewModel>
    {
        public RegionSelectionPage() : base(false, Color.White, false)
        {
            InitializeComponent();
        }

        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // The change event can be raised off the UI thread, so the spinner update is sent to
            // the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // A HasInternetAccess change also re-checks the spinner, but the result depends
                // only on IsReady.
                if (e.PropertyName == nameof(ViewModel.IsReady) || e.PropertyName == nameof(ViewModel.HasInternetAccess))
                {
                    IsSpinnerShowing = !ViewModel.IsReady;
                }
            });
        }

        protected override bool OnBackButtonPressed()
        {
            return true; // Return true to override BackButtonPressed logic by taking no action
        }
    }
}
