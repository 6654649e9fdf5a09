/*
 * Keeps two sets of language data: _config, loaded by InitAndLoadConfiguration and written back by
 * PersistConfiguration, holds the active culture name and the preference list, while
 * _userSupportedLanguages lives only in memory. Culture names pass through ToCulture, which falls
 * back to the language and then to English when .NET does not know a name. SetUserSupportedLocales
 * makes a culture active for the process, and UpdateContextLocale then copies CurrentUICulture
 * into the Android resources.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using LANBEREX.Common.Mobile.Core;

namespace LANBEREX.Common.Droid
{
    /// <summary>
    /// Android side of ILocalize: the device's language comes from Java's default locale; the
    /// app's chosen culture and language preferences are the LocalizeConfig that the config store
    /// keeps.
    /// </summary>
    public class Localize : ILocalize
    {
        /// <summary>
        /// Null until InitAndLoadConfiguration; until then PersistConfiguration writes nothing.
        /// </summary>
        private ILocalizeConfigStore _storage;
        /// <summary>
        /// Null when the store held nothing; GetCurrentCultureInfo then follows the device locale.
        /// </summary>
        private LocalizeConfig _config;
        /// <summary>
        /// Set only by SetUserSupportedLanguages; it is not loaded from the config.
        /// </summary>
        private List<string> _userSupportedLanguages;

        /// <summary>
        /// Applies the app's active culture to the context's resources, so Android text follows
        /// the language chosen in the app.
        /// </summary>
        public static void UpdateContextLocale(Context context)
        {
            var culture = CultureInfo.CurrentUICulture;
            // The first part is the language and the last the region, e.g. "zh-Hans-CN" gives
            // Locale("zh", "CN") and "de" gives Locale("de", "").
            var parts = culture.Name.Split('-');
            var configuration = context.Resources.Configuration;
            configuration.SetLocale(new Java.Util.Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : ""));
            context.Resources.UpdateConfiguration(configuration, context.Resources.DisplayMetrics);
        }

        /// <summary>
        /// The device locale as a .NET culture name, e.g. Java's "de_DE" gives "de-DE".
        /// </summary>
        private static string DeviceCultureName()
        {
            return Java.Util.Locale.Default.ToLanguageTag();
        }

        private static CultureInfo ToCulture(string name)
        {
            try
            {
                return new CultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                // "xx-YY" unknown to .NET falls back to its language, then to English.
                var language = name?.Split('-')[0];
                try
                {
                    return new CultureInfo(language);
                }
                catch (CultureNotFoundException)
                {
                    return new CultureInfo("en");
                }
            }
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            return ToCulture(_config?.CurrentCultureName ?? DeviceCultureName());
        }

        public CultureInfo GetCultureInfo(string localeCode)
        {
            return ToCulture(localeCode);
        }

        public string GetKeyboardLanguage()
        {
            // The keyboard follows the device language.
            return DeviceCultureName();
        }

        public List<string> GetValidNumericChars(CultureInfo culture)
        {
            // The culture's ten native digit strings plus its decimal separator, e.g. "0" to "9"
            // and "," for de-DE.
            var chars = new List<string>(culture.NumberFormat.NativeDigits);
            chars.Add(culture.NumberFormat.NumberDecimalSeparator);
            return chars;
        }

        public void SetLocale(CultureInfo ci)
        {
            // Only the culture name changes; an existing preference list is kept.
            _config = _config ?? new LocalizeConfig();
            _config.CurrentCultureName = ci.Name;
            PersistConfiguration();
        }

        public List<string> GetUserSupportedLanguages()
        {
            // With no list set, the device culture alone, as a one-element list.
            return _userSupportedLanguages ?? new List<string> { DeviceCultureName() };
        }

        public void SetUserSupportedLanguages(List<string> supportedLanguages)
        {
            _userSupportedLanguages = supportedLanguages;
        }

        public string GetCountry()
        {
            var name = GetCurrentCultureInfo().Name;
            // A neutral culture has no region: "de-AT" gives "AT", "de" gives null.
            return name.Contains('-') ? new RegionInfo(name).TwoLetterISORegionName : null;
        }

        public string GetOsCountry()
        {
            return Java.Util.Locale.Default.Country;
        }

        public string GetLanguage()
        {
            return GetCurrentCultureInfo().TwoLetterISOLanguageName;
        }

        public void InitAndLoadConfiguration(ILocalizeConfigStore storage)
        {
            _storage = storage;
            _config = storage.GetConfig();
        }

        public void PersistConfiguration()
        {
            _storage?.SetConfig(_config);
        }

        public bool HasConfiguration()
        {
            return _config != null;
        }

        public List<string> GetUserLanguagesFromConfiguration()
        {
            return _config?.PreferencesList;
        }

        public CultureInfo SetUserSupportedLocales(List<string> userSupportedLocales)
        {
            // The first locale of the list is the user's; it becomes the active culture.
            var culture = ToCulture(userSupportedLocales?.FirstOrDefault() ?? DeviceCultureName());
            // The whole config is replaced, the preference list included.
            _config = new LocalizeConfig
            {
                PreferencesList = userSupportedLocales,
                CurrentCultureName = culture.Name
            };
            PersistConfiguration();

            // The default thread cultures cover threads started later; the current ones change
            // this thread.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            return culture;
        }

        public List<string> GetSupportedLocales(List<string> appSupportedLocales)
        {
            if (appSupportedLocales == null)
            {
                return null;
            }

            // The app's locales that match the user's languages, in the user's order; when none
            // match, the app's own list.
            var supported = GetUserSupportedLanguages()
                .SelectMany(language => CultureOrParentContainedInList(appSupportedLocales, ToCulture(language)))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            // E.g. user languages ["de-AT", "en-US"] with app locales ["en", "de"]: de-AT has no
            // exact match but its language "de" does, en-US gives "en", so the result is ["de",
            // "en"].
            return supported.Any() ? supported : appSupportedLocales;
        }

        public List<string> CultureOrParentContainedInList(List<string> codes, CultureInfo culture)
        {
            // An exact name match wins over a match on the two-letter language; at most one code
            // is returned.
            var match = codes.FirstOrDefault(code => string.Equals(code, culture.Name, StringComparison.OrdinalIgnoreCase))
                ?? codes.FirstOrDefault(code => string.Equals(code, culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase));
            return match == null ? new List<string>() : new List<string> { match };
        }

        public bool UsesKanjiCharachters()
        {
            var language = GetCurrentCultureInfo().TwoLetterISOLanguageName;
            // True for Japanese and Chinese current cultures.
            return language == "ja" || language == "zh";
        }

        public void UpdateCurrentCultureDateTimeFormat()
        {
            var culture = GetCurrentCultureInfo();
            // Only the formatting culture of this thread is replaced, and only when its name
            // differs; the UI culture is left as it is.
            if (CultureInfo.CurrentCulture.Name != culture.Name)
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
