/*
 * Works out the app's font size bucket from which shared font dictionary is merged into the
 * application resources, and maps that bucket to a scale word.
 */
using LANBEREX.IDM.Mobile.Services;
using Xamarin.Forms;

namespace Pelnoro.Services
{
    /// <inheritdoc />
    public class FontService : IFontService
    {
        /// <inheritdoc />
        public string GetAuth0FontScale()
        {
            switch (GetCurrentFontBucket())
            {
                case FontBucket.LARGE:
                    return "large";
                case FontBucket.SMALL:
                    return "small";
                default:
                    return "standard";
            }
        }

        /// <inheritdoc />
        public FontBucket GetCurrentFontBucket()
        {
            // SMALL is checked first, so it wins if both dictionaries are merged; with neither,
            // the result is DEFAULT, which GetAuth0FontScale reports as "standard".
            if (Application.Current.Resources.MergedDictionaries.Contains(Branding.Styles.FontsSmall.SharedInstance))
            {
                return FontBucket.SMALL;
            }
            if (Application.Current.Resources.MergedDictionaries.Contains(Branding.Styles.FontsLarge.SharedInstance))
            {
                return FontBucket.LARGE;
            }
            return FontBucket.DEFAULT;
        }
    }
}
