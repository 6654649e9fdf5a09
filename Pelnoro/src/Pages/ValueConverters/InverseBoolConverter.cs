using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages.ValueConverters
{
    /// <summary>
    /// Negates a bool. Used both as {x:Static InverseBoolConverter.Create} and as the markup
    /// extension {InverseBoolConverter}.
    /// </summary>
    public class InverseBoolConverter : IValueConverter, IMarkupExtension
    {
        public static InverseBoolConverter Create =>
            new InverseBoolConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            !(value is bool flag && flag);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            !(value is bool flag && flag);

        public object ProvideValue(IServiceProvider serviceProvider) =>
            this;
    }
}
