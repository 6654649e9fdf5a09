using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelnoro.Pages.ValueConverters
{
    /// <summary>
    /// Visibility from a string: with the parameter true (or none) a non-empty string is visible,
    /// with the parameter false an empty one is.
    /// </summary>
    public class EmptyStringVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hasText = !string.IsNullOrEmpty(value as string);
            return bool.TryParse(parameter?.ToString(), out var visibleWhenSet) && !visibleWhenSet ? !hasText : hasText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
