/*
 * Shows legal content with a spinner that follows the view model's readiness, and blocks the
 * hardware back button. Spinner updates are posted to the main thread on IsReady or
 * HasInternetAccess changes, but only IsReady decides visibility.
 */
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using GalaSoft.MvvmLight.Command;
using Pelnoro.Components.Buttons;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages {
    public partial class LegalPage : BDContentPage<LegalPageViewModel> {

        public LegalPage () : base (false, Color.White, false) {
            InitializeComponent ();
        }

        protected override void OnViewModelPropertyChanged (object sender, PropertyChangedEventArgs e) {
            base.OnViewModelPropertyChanged (sender, e);
            Device.BeginInvokeOnMainThread (() => {
                if (e.PropertyName == "IsReady" || e.PropertyName == "HasInternetAccess") {
                    IsSpinnerShowing = !ViewModel.IsReady;
                }
            });
        }

        protected override bool OnBackButtonPressed () {
            // Returning true marks the back press as handled, so the page is not popped by
            // hardware back.
            return true;
        }
    }
}
