using System;
using System.Globalization;
using LANBEREX.IDM.Mobile.Resources;
using Xamarin.Forms;

namespace Pelnoro.Pages.ValueConverters
{
    /// <summary>
    /// An injection site to its name in the user's language (the "SiteRotation" + site string);
    /// no site gives no text.
    /// </summary>
    public class SiteToSiteInfoStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value == null ? string.Empty : BundleResourceManager.Translate("SiteRotation" + value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
