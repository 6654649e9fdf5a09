using Xamarin.Forms;

namespace LANBEREX.Common.Mobile.Components.WebViews
{
    /// <summary>
    /// A web view that shows an HTML string; the platform renderer loads it and sizes the view to
    /// the page.
    /// </summary>
    public class AutoSizeWebView : WebView
    {
        public static readonly BindableProperty HtmlStringProperty = BindableProperty.Create(nameof(HtmlString), typeof(string), typeof(AutoSizeWebView), null);

        public string HtmlString
        {
            get { return (string)GetValue(HtmlStringProperty); }
            set { SetValue(HtmlStringProperty, value); }
        }
    }
}
