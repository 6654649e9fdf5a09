using Android.Webkit;
using LANBEREX.Common.Mobile.Components.WebViews;

namespace LANBEREX.Common.Droid.Renderers.WebViews
{
    /// <summary>
    /// Sizes the Forms view to the height of its page once the page has loaded.
    /// </summary>
    public class AutoSizeWebViewClient : WebViewClient
    {
        private readonly AutoSizeWebView _webView;

        public AutoSizeWebViewClient(AutoSizeWebView webView)
        {
            _webView = webView;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            // ContentHeight is in CSS pixels, the same unit as Forms sizes.
            _webView.HeightRequest = view.ContentHeight;
        }
    }
}
