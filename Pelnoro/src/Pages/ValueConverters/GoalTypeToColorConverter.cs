using System;
using System.Globalization;
using LANBEREX.Docstore.Content;
using Xamarin.Forms;

namespace Pelnoro.Pages.ValueConverters
{
    /// <summary>
    /// A goal type (GoalType's values) to the colour its goals are tracked in, the colour of the
    /// data they are about; other types take the accent colour.
    /// </summary>
    public class GoalTypeToColorConverter : IValueConverter
    {
        public static GoalTypeToColorConverter Create => new GoalTypeToColorConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string key;
            switch (value as string)
            {
                case GoalType.BloodGlucose:
                    key = "BgPointColor";
                    break;
                case GoalType.Insulin:
                    key = "InsulinGraphFirstColor";
                    break;
                case GoalType.ActivityA:
                case GoalType.ActivityB:
                    key = "ActivityGraphColor";
                    break;
                default:
                    key = "Accent12Color";
                    break;
            }
            return (Color)Application.Current.Resources[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
