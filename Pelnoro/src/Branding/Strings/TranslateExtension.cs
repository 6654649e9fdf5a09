using System;
using LANBEREX.IDM.Mobile.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Branding.Strings
{
    /// <summary>
    /// XAML's {string:Translate Key}: the app string under Key in the current language.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return Text == null ? string.Empty : BundleResourceManager.Translate(Text);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
