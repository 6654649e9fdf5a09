/*
 * Exposes app-wide flags and the primary locale as properties that read and write local
 * preferences on every access, so nothing is cached in this object. Unset values default to false
 * for SkipLegal, an empty string for PrimaryLocale, true for ShowLogin and false for
 * IsLocaleSelected.
 */
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.IDM.Mobile.Services.SystemService
{
    public class IDMDefaults : IIDMDefaults
    {
        private readonly ILocalPreferences _localPreferences;

        public IDMDefaults(ILocalPreferences localPreferences)
        {
            _localPreferences = localPreferences;
        }

        public bool SkipLegal
        {
            get => _localPreferences.Get("SkipLegal", false);
            set => _localPreferences.Set("SkipLegal", value);
        }
        
        public string PrimaryLocale
        {
            get => _localPreferences.Get("PrimaryLocale", string.Empty);
            set => _localPreferences.Set("PrimaryLocale", value);
        }

        public bool ShowLogin
        {
            get => _localPreferences.Get("ShowLogin", true);
            set => _localPreferences.Set("ShowLogin", value);
        }

        public bool IsLocaleSelected
        {
            // Stored under IsLocaleSelectedKey rather than the property name.
            get => _localPreferences.Get("IsLocaleSelectedKey", false);
            set => _localPreferences.Set("IsLocaleSelectedKey", value);
        }
    }
}
