using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelnoro.Pages.ValueConverters
{
    /// <summary>
    /// Picks one of the two comma separated strings in the parameter: the first for true, the
    /// second for false, e.g. 'icon_caretUp.svg,icon_caretDown.svg'.
    /// </summary>
    public class BoolToStringConverter : IValueConverter
    {
        public static BoolToStringConverter Create =>
            new BoolToStringConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var choices = (parameter as string)?.Split(',');
            if (choices == null || choices.Length < 2)
            {
                return null;
            }

            return value is bool flag && flag ? choices[0].Trim() : choices[1].Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
