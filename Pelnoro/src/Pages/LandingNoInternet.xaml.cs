/*
 * Shows a full-page no-internet notice, without top navigation, using connectivity texts taken
 * from the resource bundle. When the view model reports HasInternetAccess as true, the page runs
 * GoToLandingPageCommand to move on. The base connectivity message is overridden to do nothing.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using ZXing.Net.Mobile.Forms;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingNoInternet : BDContentPage<LandingNoInternetViewModel>
    {
        public LandingNoInternet() : base(showTopNav: false, topNavBackgroundColor: Color.White, topMarginForFullPage: false) 
        {
            InitializeComponent();
            NoInternetHeader.Text = AppResources.AuthConnectivityAlertTitle;
            NoInternetMessage.Text = AppResources.AuthConnectivityAlertMessage;
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(LandingNoInternetViewModel.HasInternetAccess):
                {
                    // The command runs only when the property changes to true; a change to false
                    // leaves this page in place.
                    if (ViewModel.HasInternetAccess)
                    {
                        // The command is executed with a null parameter, so it must not need one.
                        ViewModel.GoToLandingPageCommand.Execute(null);
                    }

                    break;
                }
            }
        }

       protected override void DisplayNoInternetConnectivityMessage()
       {
           /// do nothing. We are going to handle this in a custom page.
       }
    }
}
