/*
 * Opens web URLs through Xamarin.Forms, and logs through the located error handler instead when a
 * link is rejected.
 */
using System;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Xamarin.Forms;

namespace Pelnoro.Services
{
    /// <inheritdoc cref="IWebLinkHandler"/>
    public class WebLinkHandler : IWebLinkHandler
    {
        /// <inheritdoc />
        public void OpenLink(string url)
        {
            if (!string.IsNullOrEmpty(url) && url.StartsWith("http", StringComparison.InvariantCulture))
            {
                Device.OpenUri(new Uri(url));
            }
            else
            {
                IoCRegistry.Locate<IErrorHandler>().LogError(this, $"Unable to open invalid web link {url}", null);
            }
        }
    }
}
