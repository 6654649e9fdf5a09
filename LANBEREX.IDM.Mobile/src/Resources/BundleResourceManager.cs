using System.Globalization;
using System.Reflection;
using System.Resources;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.Resources
{
    /// <summary>
    ///    This class allows you to access the correct resx file on the basis of the Built Action  on file
    ///    (Properties -> Build Action -> EmbeddedResource).
    ///    The "ResourceId" names the default resx file.
    /// </summary>
    public class BundleResourceManager
    {

        /// <summary>
        /// While this is null, ResourceManager lookups use the thread's current UI culture.
        /// </summary>
        private static CultureInfo CI = null;

        public static string ResourceId = "LANBEREX.IDM.Mobile.Resources.Bundles.AppResources";

        static ResourceManager _baseResourceManager = null;
        internal static ResourceManager BaseResourceManager
        {
            get
            {

                // lazy create the _baseResourceManager so that ResourceId can be set beforehand
                if (_baseResourceManager == null)
                {
                    _baseResourceManager = new ResourceManager(ResourceId, typeof(BundleResourceManager).GetTypeInfo().Assembly);
                }
                //If the culture has not yet been set, it tries to set it from the locale
                if (CI == null)
                {
                    // The culture is filled in on first access only if ILocalize is registered.
                    // Otherwise the next access tries again.
                    var localize = IoCRegistry.Locate<ILocalize>(false, false);

                    if (localize != null)
                    {
                        CI = localize.GetCurrentCultureInfo();
                    }
                }
                return _baseResourceManager;
            }
        }

        public static void ResetCultureInfo()
        {
            // If ILocalize is not registered, the earlier culture is kept.
            var localize = IoCRegistry.Locate<ILocalize>(false, false);
            if (localize != null)
            {
                CI = localize.GetCurrentCultureInfo();
            }
        }

        /// <summary>
        /// Override a culture ex: "en", "es"
        /// </summary>
        /// <param name="cultureInfo"></param>
        public static void SetCulture(CultureInfo cultureInfo)
        {
            CI = cultureInfo;
        }
        /// <summary>
        ///  Replace with a Text with it's relevant translation string
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="vars"></param>
        /// <returns>a Text "literal string value" translated to current language</returns>
        public static string Translate(string Text, params object[] vars)
        {
            string s = BaseResourceManager.GetString(Text, CI);
            if (s == null)
            {
                // A missing key gives an empty string, so callers get a blank value instead of
                // null. Formatting an empty string with arguments still gives an empty string.
                s = "";
            }
            if (vars != null && vars.Length != 0)
            {
                // Arguments fill the placeholders in the resource. "Step {0}" with 3 gives "Step
                // 3".
                s = string.Format(s, vars);
            }
            return s;
        }

        public static string TranslateDate(System.DateTimeOffset inputDate, string format = null)
        {
            // Uses the clock time as stored and drops the offset, with no conversion to local
            // time.
            return TranslateDate(inputDate.DateTime, format);
        }

        [System.Obsolete]
        public static string TranslateDate(System.DateTime inputDate, string format = null)
        {
            // "d" is the culture's short date pattern.
            return inputDate.ToString(format ?? "d", CI);
        }

        public static string TranslateTime(System.DateTimeOffset inputDate)
        {
            var timeString = string.Empty;
            // An "H" in the long time pattern marks a 24-hour culture, which gets "14:05". Others
            // get the culture's short time pattern.
            if (GetLongTimePattern().Contains("H"))
            {
                timeString = inputDate.ToString("H:mm", CI);
            }
            else
            {
                timeString = inputDate.ToString("t", CI);
            }

            return timeString;
        }

        public static string TranslateTime24Hour(System.DateTimeOffset inputDate)
        {
            return inputDate.ToString("H:mm", CI);
        }

		public static string GetLongTimePattern()
		{
			return (CI ?? CultureInfo.CurrentCulture).DateTimeFormat.LongTimePattern;
		}

		public static string GetShortTimePattern()
		{
			return (CI ?? CultureInfo.CurrentCulture).DateTimeFormat.ShortTimePattern;
		}

		public static string GetCurrentCultureTimeFormat()
		{
			if (GetLongTimePattern().Contains("H"))
			{
				return "H:mm";
			}
			else
			{
				// Hour and AM/PM designator only, with no minutes, for example "2 PM".
				return "h tt";
			}
		}
	}
}
