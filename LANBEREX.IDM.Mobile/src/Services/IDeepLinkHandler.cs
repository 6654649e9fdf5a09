/*
 * Handles launch URLs with an optional context, and incoming app link URIs.
 */
using System;
using LANBEREX.IDM.Mobile.ViewModel;

namespace LANBEREX.IDM.Mobile.Services
{
    public interface IDeepLinkHandler
    {
        void LaunchUrl(string url, object context = null);

        void OnAppLinkReceived(Uri uri);
    }
}
