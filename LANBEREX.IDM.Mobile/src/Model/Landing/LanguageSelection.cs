/*
 * Wraps a CultureInfo as a read-only language option whose Code is the culture name, such as
 * "en-US".
 */
using System.Globalization;

namespace LANBEREX.IDM.Mobile.Model.Landing
{
    public class LanguageSelection
    {
        public string DisplayName { get; }
        public string Code { get; }

        public LanguageSelection(CultureInfo culture)
        {
            Code = culture.Name;
            DisplayName = culture.DisplayName;
        }
    }
}
