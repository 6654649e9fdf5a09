/*
 * Stores the localization config as JSON in local preferences under a single key. When the
 * docstore is initialized, it also keeps the config's culture in step with the preferred locale
 * held by the app preferences service.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public class LocalizeConfigStore : ILocalizeConfigStore
    {
        public const string UserPrefsKeyConfig = "ILocalizePrefferedLanguages";

        ILocalPreferences LocalPreferences => IoCRegistry.Locate<ILocalPreferences>();

        IAppPreferencesService AppPreferences => IoCRegistry.Locate<IAppPreferencesService>();
        /// <summary>
        /// May resolve to null; the null-conditional checks below then skip the locale sync.
        /// </summary>
        IDocstoreManager DocstoreManager => IoCRegistry.Locate<IDocstoreManager>(false);

        public LocalizeConfig GetConfig()
        {
            var config = LocalPreferences.Get(UserPrefsKeyConfig, (string)null);
            // Returns null when nothing has been stored yet.
            LocalizeConfig configDef = config != null ? Newtonsoft.Json.JsonConvert.DeserializeObject<LocalizeConfig>(config) : null;

            if (configDef != null)
            {
                // A stored preferred locale overrides the culture in the JSON. If none is stored,
                // the JSON's culture is written back as the preferred locale.
                if (DocstoreManager?.IsInitialized() ?? false)
                {
                    var cultureName = AppPreferences.GetPreferredLocale();
                    if (!string.IsNullOrEmpty(cultureName))
                    {
                        configDef.CurrentCultureName = cultureName;
                    }
                    else if (configDef.CurrentCultureName != null)
                    {
                        AppPreferences.SetPreferredLocale(configDef.CurrentCultureName);
                    }
                }
            }
            return configDef;
        }
        public void SetConfig(LocalizeConfig config)
        {
            // Passing null clears the stored config.
            if (config == null)
            {
                LocalPreferences.Remove(UserPrefsKeyConfig);
                return;
            }
            if (DocstoreManager?.IsInitialized() ?? false)
            {
                // The preferred locale is updated only when the docstore is initialized, but the
                // JSON below is saved either way.
                AppPreferences.SetPreferredLocale(config.CurrentCultureName);
            }
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(config);
            LocalPreferences.Set(UserPrefsKeyConfig, json);
        }
    }
}
