using System;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;
using Xamarin.Forms;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    /// <summary>
    /// BaseDashboardViewModel is for dashboard context pages. Such pages have a bottom 
    /// tab switcher
    /// </summary>
    public abstract class BaseDashboardViewModel : BaseBDViewModel
    {
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // Runs after the base handling, so a pending link opens only once a dashboard page is
            // on screen.
            TriggerExternalDeepLink();
        }

        private void TriggerExternalDeepLink()
        {
            // Flush any unhandled deep links that were received while the app was opened via an external
            // means to send this app an OS notification payload.
            string externalDeepLink = ExternalDeepLinker.Consume();

            if (string.IsNullOrEmpty(externalDeepLink))
                return;

            // A non-empty link that is not an absolute URI is dropped, so it does not stay
            // pending.
            if (!Uri.TryCreate(externalDeepLink, UriKind.Absolute, out Uri deepLinkUri))
            {
                ExternalDeepLinker.Reset();
                return;
            }

            IoCRegistry.Locate<IDeepLinkHandler>().OnAppLinkReceived(deepLinkUri);
            // Reset only after handing the link on, so a failure above leaves it for the next
            // appearing page.
            ExternalDeepLinker.Reset();
        }
    }
}
