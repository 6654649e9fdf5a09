/*
 * Backs the welcome screen: when it appears, it removes the root, auth and no-internet pages from
 * the stack and logs a view. Get Started takes the user to the auth or legal page when a region
 * and locale are already set up, and to region selection otherwise.
 */
using System.Windows.Input;
using LANBEREX.IDM.Mobile.Model.Landing;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Landing;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class WelcomePageViewModel : Landing.LandingViewModelBase
    {
        public ICommand GetStartedCommand { get; private set; }

        public WelcomePageViewModel() : base()
        {
            GetStartedCommand = new Command(() => {
                DoGetStarted();
            });
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            navigationService.RemovePage<RootPageViewModel>();
            navigationService.RemovePage<AuthViewModel>();
            navigationService.RemovePage<LandingNoInternetViewModel>();

            AmplitudeService.SaveAmplitudeEntry("Welcome Page - View", null, "", false);
        }

        void DoGetStarted()
        {
            AmplitudeService.SaveAmplitudeEntry("Getting Started on Welcome Page - Clicked", null, "", true);

            //If Region is already configured and a locale has been selected for it
            if (ConfigBuilder.IsRegionConfigured() && IDMDefaults.IsLocaleSelected)
            {
                // This must run before the AuthModel is built, because the model copies
                // SupportedLocales.
                GetSupportedLocalesFromConfiguredRegion();

                var authModel = new AuthModel()
                {
                    IsNewUser = !IDMDefaults.ShowLogin,
                    SupportedLocales = SupportedLocales
                };

                // When IDMDefaults.SkipLegal is set, the legal page is bypassed and the user goes
                // straight to auth.
                if (IDMDefaults.SkipLegal)
                {
                    navigationService.NavigateTo<AuthViewModel>(authModel, true);
                }
                else
                {
                    navigationService.NavigateTo<LegalPageViewModel>(authModel);
                }
            }
            else
            {
                // With no configured region or no chosen locale, the user must pick a region
                // first.
                navigationService.NavigateTo<RegionSelectionViewModel>();
            }
        }
    }
}
