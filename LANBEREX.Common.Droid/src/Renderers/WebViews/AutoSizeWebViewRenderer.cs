/*
 * Loads an AutoSizeWebView's HtmlString into the Android web view as inline HTML, both when the
 * element is attached and whenever HtmlString changes to a non-empty value. Each load installs a
 * new AutoSizeWebViewClient bound to the element and hides the vertical scrollbar. On disposal the
 * native view is stopped and cleared before release.
 */
using Android.Content;
using LANBEREX.Common.Mobile.Components.WebViews;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace LANBEREX.Common.Droid.Renderers.WebViews
{
    public class AutoSizeWebViewRenderer : WebViewRenderer
    {
        private Android.Content.Context _context;

        public AutoSizeWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        private AutoSizeWebViewClient _autoSizeWebViewClient;


        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var htmlWebView = (AutoSizeWebView)sender;

            // The property is matched by its string name, and a null or empty value leaves the
            // current page in place.
            if (e.PropertyName == "HtmlString" && !string.IsNullOrEmpty(htmlWebView.HtmlString))
            {
                _autoSizeWebViewClient= new AutoSizeWebViewClient(Element as AutoSizeWebView);
                Control.SetWebViewClient(_autoSizeWebViewClient);
                Control.VerticalScrollBarEnabled = false;
                // The asset base URL makes relative links in the HTML resolve against bundled app
                // assets.
                Control.LoadDataWithBaseURL("file:///android_asset/", htmlWebView.HtmlString, "text/html", "utf-8", "about:blank");
            }
        }
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var htmlWebView = e.NewElement as AutoSizeWebView;

                // An element attached with empty HtmlString shows nothing until the property
                // changes.
                if (!string.IsNullOrEmpty(htmlWebView.HtmlString))
                {
                    _autoSizeWebViewClient = new AutoSizeWebViewClient(e.NewElement as AutoSizeWebView);    
                    Control.VerticalScrollBarEnabled = false;
                    Control.SetWebViewClient(_autoSizeWebViewClient);
                    Control.LoadDataWithBaseURL("file:///android_asset/", htmlWebView.HtmlString, "text/html", "utf-8", "about:blank");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (Control != null)
            {
                // Cleanup runs before base.Dispose, while Control is still reachable.
                Control.StopLoading();
                Control.ClearCache(true);
                Control.ClearFormData();
                Control.ClearHistory();
                Control.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
