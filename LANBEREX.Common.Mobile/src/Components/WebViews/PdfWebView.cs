using Xamarin.Forms;

namespace LANBEREX.Common.Mobile.Components.WebViews
{
    /// <summary>
    /// A web view that shows the PDF document at AbsoluteUri.
    /// </summary>
    public class PdfWebView : WebView
    {
        public static readonly BindableProperty AbsoluteUriProperty = BindableProperty.Create(nameof(AbsoluteUri), typeof(string), typeof(PdfWebView), null);

        public string AbsoluteUri
        {
            get { return (string)GetValue(AbsoluteUriProperty); }
            set { SetValue(AbsoluteUriProperty, value); }
        }
    }
}
