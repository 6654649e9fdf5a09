/*
 * Flips a bool in both directions, so converting and converting back yields the original value; a
 * null or non-bool value throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LANBEREX.Common.Mobile.Converters
{
    public class InverseBoolConverter: IValueConverter
    {
        /// <summary>
        /// Returns a fresh instance on every access.
        /// </summary>
        public static InverseBoolConverter Create => new InverseBoolConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
