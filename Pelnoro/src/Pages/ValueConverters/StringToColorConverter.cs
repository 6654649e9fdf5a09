using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelnoro.Pages.ValueConverters
{
    /// <summary>
    /// A colour written as hex text ("#E16D38") to the colour; no text gives the fallback colour.
    /// </summary>
    public class StringToColorConverter : IValueConverter
    {
        readonly Color _fallback;

        public StringToColorConverter(Color fallback)
        {
            _fallback = fallback;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is string hex && !string.IsNullOrWhiteSpace(hex) ? Color.FromHex(hex) : _fallback;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
