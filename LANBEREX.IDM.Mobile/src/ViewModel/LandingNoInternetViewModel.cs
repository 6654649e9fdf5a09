/*
 * Backs the no-internet landing screen with a single command that navigates to the root page view
 * model; the constructor creates the command once.
 */
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.Common.Mobile.Core;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class LandingNoInternetViewModel : BaseBottomlessViewModel
    {
        public ExclusiveRelayCommand GoToLandingPageCommand { get; private set; }

        public LandingNoInternetViewModel()
        {
            GoToLandingPageCommand = new ExclusiveRelayCommand(() =>
            {
                navigationService.NavigateTo<RootPageViewModel>();
            });
        }

    }
}
