using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelnoro.Pages.ValueConverters
{
    /// <summary>
    /// A number to text with the decimal separator of the user's culture: 1.5 shows as "1,5"
    /// where a comma separates decimals.
    /// </summary>
    public class DotToCommaConverter : IValueConverter
    {
        public static DotToCommaConverter Create => new DotToCommaConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value?.ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
