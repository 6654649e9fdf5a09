/*
 * Binding converter that returns true when the bound tutorial state equals the state passed as the
 * converter parameter. Both values must be ConnectBGTutorialState, or the casts throw.
 */
using System;
using System.Globalization;
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;

namespace Pelnoro.Pages.ValueConverters
{
    public class AccuGuideTutorialStateToBool : IValueConverter
    {
        public AccuGuideTutorialStateToBool() {}

        /// <summary>
        /// Each access returns a new instance.
        /// </summary>
        public static AccuGuideTutorialStateToBool Create =>
            new AccuGuideTutorialStateToBool();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (ConnectBGTutorialState)value == (ConnectBGTutorialState)parameter;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value;
    }
}
