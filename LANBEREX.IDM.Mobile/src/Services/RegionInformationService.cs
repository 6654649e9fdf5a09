/*
 * Answers region questions from three sources: country and region from the app configuration,
 * language from the current culture, and keyboard language from the localization service.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System.Globalization;

namespace LANBEREX.IDM.Mobile.Services
{
    public class RegionInformationService : IRegionInformationService
    {

        IConfigBuilder config;
        IConfigBuilder Config {
            get {
                // Resolved on first read and cached in the field, so the config builder only has
                // to be registered by the time a method first needs it.
                return config ??= IoCRegistry.Locate<IConfigBuilder>();
            }
        }

        /// <summary>
        /// Unlike Config, this is resolved when the instance is constructed; if it is null,
        /// GetKeyboardLanguage returns null.
        /// </summary>
        ILocalize localize = IoCRegistry.Locate<ILocalize>();

        public RegionInformationService() { }

        public string GetCountry()
        {
            return Config.SelectedCountry;
        }

        public string GetLanguage()
        {
            return CultureInfo.CurrentCulture.Name;
        }

        public string GetKeyboardLanguage()
        {
            return localize?.GetKeyboardLanguage();
        }

        public string GetRegion()
        {
            return Config.GetAppConfiguration().GetString("country-region", null);
        }
    }
}
