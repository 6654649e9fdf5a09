using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using LANBEREX.IDM.Mobile.Utils;
using Xamarin.Forms;

namespace Pelnoro.Pages.ValueConverters
{
    /// <summary>
    /// A list as one text, its items joined as DelimitList joins them. The parameter, if any, is
    /// the format of each item: times 08:30 and 20:00 with hh\:mm show as "08:30, 20:00".
    /// </summary>
    public class ListToStringConverter : IValueConverter
    {
        public static ListToStringConverter Create => new ListToStringConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value as IEnumerable)?.Cast<object>()
                .Select(item => item is IFormattable formattable ? formattable.ToString(parameter as string, culture) : item?.ToString())
                .DelimitList();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
