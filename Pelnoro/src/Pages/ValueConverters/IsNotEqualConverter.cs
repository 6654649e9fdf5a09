using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelnoro.Pages.ValueConverters
{
    /// <summary>
    /// True when the value differs from the parameter; with no parameter, when the value is set.
    /// </summary>
    public class IsNotEqualConverter : IValueConverter
    {
        public static IsNotEqualConverter Create =>
            new IsNotEqualConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            !Equals(value, parameter);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
