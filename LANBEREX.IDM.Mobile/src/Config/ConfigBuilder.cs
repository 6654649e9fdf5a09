/*
 * Builds and maintains the app's runtime configuration on top of a feature flag service, which
 * acts as the store that every other member reads from. Build or BuildAsync first migrates any
 * legacy login bundle and reads the stored user id and country from local preferences. It then
 * identifies the user with the flag service, and only after that writes default values for the
 * base and production settings. The region members read the "region-list" flag and the stored
 * country to build, suggest, set and clear the selected region, and they identify the user again
 * whenever the user or the country changes. A separate outage path fetches a cached set of
 * fallback values and copies them, together with the selected region's values, into the flag
 * service's defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Services.SystemService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.IDM.Mobile.Config
{
    /// <summary>
    /// Most public members reach the store through GetAppConfiguration, so they throw until Build
    /// or BuildAsync has set _isBuilt.
    /// </summary>
    public class ConfigBuilder : IConfigBuilder
    {
        /// <summary>
        /// Preference keys under which the identified user id and the selected country persist
        /// across launches; Build reads both back.
        /// </summary>
        public const string FeatureFlagUserIdKey = "FeatureFlagUserIdKey";
        public const string FeatureFlagCountryKey = "FeatureFlagCountryKey";
        /// <summary>
        /// Attribute names sent with every identify call through GetDefaultUserAttributes.
        /// </summary>
        public const string AppVersionKey = "AppVersion";
        public const string iOSStoreUrl_US = "https://apps.apple.com/us/app/bd-ralrenor/idYOUR_IOS_APP_ID_US";
        public const string AndroidStoreUrl_US =
            "https://play.google.com/store/apps/details?id=com.bd.dh.ralrenor";
        public const string iOSStoreUrl_oUS = "https://apps.apple.com/us/app/bd-diabetes-care/idYOUR_IOS_APP_ID_OUS";
        public const string AndroidStoreUrl_oUS =
            "https://play.google.com/store/apps/details?id=com.bd.dh.dcapp";
        public const string AppEnvironmentKey = "AppEnvironment";
        public const string SyncGatewayTokenFetchedTime = "syncGatewayTokenLastFetchedTime";
        /// <summary>
        /// Path appended to the service base URL in GetSuggestedRegion.
        /// </summary>
        private const string GetRegionFromIp = "/servicemanager/getRegionFromIp";

        /// <summary>
        /// Cached copies of the stored user id and country. SetUser, SetRegion and ClearRegion keep
        /// them in step with preferences, while SelectedRegionSelection, GetConfiguredRegion and
        /// IsRegionConfigured read only this cache.
        /// </summary>
        protected string _featureFlagUserId;
        protected string _featureFlagCountry;
        /// <summary>
        /// Legacy preference key; HandleLoginBundleBackwardCompatibility clears it once it has been
        /// read.
        /// </summary>
        private const string LoginBundleKey = "loginBundle";
        /// <summary>
        /// One ServiceOptions instance shared by two kinds of code: the environment setters fill
        /// its fields and register it as a default, and GetDefaultUserAttributes reads its
        /// AppEnvironment.
        /// </summary>
        private readonly ServiceOptions _serviceOptions = new ServiceOptions();
        /// <summary>
        /// Holds the base URL and auth key that SetLdOutageValueAsync uses to fetch fallback
        /// values; SetBaseAppConfig and the environment setters fill it.
        /// </summary>
        private readonly LdDefaultValuesConfiguration _ldDefaultValuesConfiguration =
            new LdDefaultValuesConfiguration();
        private readonly IErrorHandler _errorHandler;
        private readonly ILocalPreferences _localPrefs;
        private readonly ISystemInfoService _systemInfo;
        private readonly ILocalize _localize;
        private readonly IFeatureFlagService _featureFlagService;
        private readonly IRestService _restService;
        /// <summary>
        /// Set by Build or BuildAsync; GetAppConfiguration throws while it is false.
        /// </summary>
        private bool _isBuilt;
        /// <summary>
        /// Preference key of the serialized LocalizeConfig, whose CurrentCultureName seeds _locale
        /// during migration.
        /// </summary>
        public const string UserPrefsKeyConfig = "ILocalizePrefferedLanguages";
        private readonly ILaunchDarklyService _launchDarklyService;
        private ContentfulClientOptions _contentfulClientOptions =
            new LANBEREX.Docstore.Auth.ContentfulClientOptions();
        /// <summary>
        /// Cache of the fetched outage values. Once it is non-null, SetLdOutageValueAsync returns
        /// at once and SetLdOutageRegionalValueAsync reuses it.
        /// </summary>
        private LdMobileDefaultValues _ldMobileDefaultValues;
        private ObservableCollection<RegionSelection> _regionList;
        /// <summary>
        /// Locale sent as the Locale attribute. It stays empty until migration or
        /// GetDefaultUserAttributes fills it from preferences.
        /// </summary>
        private string _locale = string.Empty;
        public ConfigBuilder(IErrorHandler errorHandler, ILocalPreferences localPrefs, ISystemInfoService systemInfo,
            ILocalize localize, IFeatureFlagService featureFlagService, IRestService restService,
            ILaunchDarklyService launchDarklyService)
        {
            _errorHandler = errorHandler;
            _localPrefs = localPrefs;
            _systemInfo = systemInfo;
            _localize = localize;
            _featureFlagService = featureFlagService;
            _restService = restService;
            _launchDarklyService = launchDarklyService;
        }

        public ObservableCollection<RegionSelection> RegionList
        {
            get
            {
                // A new collection is built on every read and replaces _regionList, so a caller
                // holding an older instance sees no later changes. Reading this before Build
                // throws through GetAppConfiguration.
                _regionList = new ObservableCollection<RegionSelection>();
                var regionFlagList = GetAppConfiguration().GetJson<List<string>>("region-list", null);

                // Order follows the region-list flag, and codes that GetRegionSelection does not
                // know are dropped. Example: ["US", "XX", "DE"] yields the US and DE entries.
                foreach (var regionFlag in regionFlagList)
                {
                    RegionSelection region = GetRegionSelection(regionFlag);
                    if (region != null)
                    {
                        _regionList.Add(region);
                    }
                }

                return _regionList;
            }
        }

        /// <summary>
        /// Maps a region code to its display name and flag image. The switch is case sensitive, so
        /// "us" returns null; null or empty input returns null before the switch is reached.
        /// </summary>
        private RegionSelection GetRegionSelection(string item)
        {
            if (String.IsNullOrEmpty(item))
            {
                return null;
            }

            switch (item)
            {
                case "US":
                    return new RegionSelection(item, AppResources.CountrySelectionUS, "usa.svg");
                case "BR":
                    return new RegionSelection(item, AppResources.CountrySelectionBR, "brazil.svg");
                case "DE":
                    return new RegionSelection(item, AppResources.CountrySelectionDE, "germany.svg");
                case "IT":
                    return new RegionSelection(item, AppResources.CountrySelectionIT, "italy.svg");
                case "JP":
                    return new RegionSelection(item, AppResources.CountrySelectionJP, "japan.svg");
                case "MX":
                    return new RegionSelection(item, AppResources.CountrySelectionMX, "mexico.svg");
                case "CH":
                    return new RegionSelection(item, AppResources.CountrySelectionCH, "switzerland.svg");
                case "CA":
                    return new RegionSelection(item, AppResources.CountrySelectionCA, "canada.svg");
                // CAQ is a separate selection that shares the Canada flag image with CA.
                case "CAQ":
                    return new RegionSelection(item, AppResources.CountrySelectionCAQ, "canada.svg");
				case "FR":
					return new RegionSelection(item, AppResources.CountrySelectionFR, "france.svg");
				case "IN":
					return new RegionSelection(item, AppResources.CountrySelectionIN, "india.svg");
				// The GB code uses the UK display resource and image.
				case "GB":
					return new RegionSelection(item, AppResources.CountrySelectionUK, "uk.svg");
				default:
                    return null;
            }
        }

        /// <summary>
        /// Matches the cached country, not preferences, ignoring case, and rebuilds RegionList on
        /// each read. The result is null when no country is cached or when the code is not in the
        /// list.
        /// </summary>
        public RegionSelection SelectedRegionSelection =>
            RegionList.FirstOrDefault(x => String.Equals(_featureFlagCountry, x.Country, StringComparison.InvariantCultureIgnoreCase));

        public string SelectedCountry {
            get {
			    // Reading this also refreshes the cached country from preferences, so it can
			    // change what SelectedRegionSelection, GetConfiguredRegion and IsRegionConfigured
			    // return.
			    _featureFlagCountry = _localPrefs.Get(FeatureFlagCountryKey, (string)null);
                return _featureFlagCountry;
            }
        }

        /// <summary>
        /// Updated by the flag client's initialize-status event, which Build subscribes. SetRegion
        /// treats null, or a client that is not initialized, as an outage.
        /// </summary>
        public LdOutageModel LdOutageStatus { get; set; }

        /// <summary>
        /// Moves data out of the legacy login bundle once. It does nothing when no bundle is
        /// stored; otherwise it clears the bundle at the end whether or not extraction worked, so
        /// later calls do nothing.
        /// </summary>
        public void HandleLoginBundleBackwardCompatibility()
        {
            var loginBundleJson = _localPrefs.Get(LoginBundleKey, (string)null);
            if (!string.IsNullOrEmpty(loginBundleJson))
            {
                // When a localize config is stored, it supplies the locale that
                // GetDefaultUserAttributes later sends.
                var localizeConfigJson = _localPrefs.Get(UserPrefsKeyConfig, (string)null);
                var localizeConfig = localizeConfigJson != null
                    ? JsonConvert.DeserializeObject<LocalizeConfig>(localizeConfigJson)
                    : null;
                if (localizeConfig != null)
                {
                    _locale = localizeConfig.CurrentCultureName;
                }

                _featureFlagCountry = _localPrefs.Get(FeatureFlagCountryKey, (string)null);
                // The bundle's country is used only when no country is stored yet; a stored
                // country wins.
                if (string.IsNullOrEmpty(_featureFlagCountry))
                {
                    try
                    {
                        // Reads appCfg.appOpt.cntry. If any level is missing, the indexer yields
                        // null and the chained access throws; the catch logs this and leaves the
                        // country unset.
                        var loginBundle = JsonConvert.DeserializeObject<JObject>(loginBundleJson);
                        _featureFlagCountry = loginBundle["appCfg"]["appOpt"]["cntry"].ToString();
                        _localPrefs.Set(FeatureFlagCountryKey, _featureFlagCountry);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(
                            "unable to get country from login bundle set for _featureFlagCountry (" + _featureFlagCountry + ")",
                            e);
                    }
                }

                // Cleared after the attempt so the migration is not retried on the next Build.
                _localPrefs.Set(LoginBundleKey, null);
            }
        }
        /// <summary>
        /// Order matters here. Migration runs first so that the next read sees a migrated country.
        /// The status event is subscribed before identify so early status changes are recorded.
        /// _isBuilt is set before SetEnvironmentConfiguration because those setters call
        /// GetAppConfiguration.
        /// </summary>
        public void Build()
        {
            HandleLoginBundleBackwardCompatibility();
            _featureFlagCountry = _localPrefs.Get(FeatureFlagCountryKey, (string)null);
            _featureFlagUserId = _localPrefs.Get(FeatureFlagUserIdKey, (string)null);
            FeatureFlagService.LdClientInitializeStatusChanged += FeatureFlagService_LdClientInitializeStatusChanged;
			ConfigureFeatureFlagService(_featureFlagUserId, _featureFlagCountry);
            _isBuilt = true;

            // Runs after identify, so the identify call above sends whatever AppEnvironment
            // _serviceOptions held before the production values were written.
            SetEnvironmentConfiguration();
        }

        private void FeatureFlagService_LdClientInitializeStatusChanged(object sender, LdOutageModel ldOutageModel)
        {
            this.LdOutageStatus = ldOutageModel;
        }

        /// <summary>
        /// Follows the same sequence as Build but awaits identify. It does not subscribe to the
        /// initialize-status event, so LdOutageStatus is not updated on this path.
        /// </summary>
        public async Task BuildAsync()
        {
            HandleLoginBundleBackwardCompatibility();
            _featureFlagCountry = _localPrefs.Get(FeatureFlagCountryKey, (string)null);
            _featureFlagUserId = _localPrefs.Get(FeatureFlagUserIdKey, (string)null);
            await ConfigureFeatureFlagServiceAsync(_featureFlagUserId, _featureFlagCountry);
            _isBuilt = true;

            SetEnvironmentConfiguration();
        }

        /// <summary>
        /// Precondition: a user id needs a country, and an id without one throws before identify. A
        /// null id passes whether or not a country is given. The environment key and default
        /// attributes are computed fresh on every call.
        /// </summary>
        private void ConfigureFeatureFlagService(string userId, string country)
        {
            if (userId != null && country == null)
                throw new Exception("FeatureFlagService Id found without country");

            var envKey = GetFeatureFlagEnvironmentKey();
            var defaultUserAttributes = GetDefaultUserAttributes();
            _featureFlagService.Identify(userId, envKey, country, defaultUserAttributes);
        }

        /// <summary>
        /// Async twin of ConfigureFeatureFlagService. Because it is not an async method, the
        /// precondition check throws synchronously to the caller instead of faulting the returned
        /// task.
        /// </summary>
        private Task ConfigureFeatureFlagServiceAsync(string userId, string country)
        {
            if (userId != null && country == null)
                throw new Exception("FeatureFlagService Id found without country");

            var envKey = GetFeatureFlagEnvironmentKey();
            var defaultUserAttributes = GetDefaultUserAttributes();
            return _featureFlagService.IdentifyAsync(userId, envKey, country, defaultUserAttributes);
        }

        private string GetFeatureFlagEnvironmentKey() => "YOUR_LAUNCHDARKLY_MOBILE_KEY";
        /// <summary>
        /// Returns the flag service itself as the configuration store, and throws until Build or
        /// BuildAsync has run.
        /// </summary>
        public IFeatureFlagService GetAppConfiguration()
        {
            if (!_isBuilt)
                throw new Exception("Cannot get application configuration before calling Build on IConfigBuilder");
            return _featureFlagService;
        }

        public async Task SetUser(string userID, List<KeyValuePair<string, string>> attributes)
        {
            // The id is saved only after identify runs, so it does not persist if identify throws,
            // for example when a user id is set while no country is held.
            // Set the user ID and rebuild the configuration
            await ConfigureFeatureFlagServiceAsync(userID, _featureFlagCountry);
            _localPrefs.Set(FeatureFlagUserIdKey, userID);
            _featureFlagUserId = userID;


            // Add user attributes
            await _featureFlagService.AddUserAttributes(attributes);
        }

        /// <summary>
        /// A null selection stores a null country. The preference is written before the outage
        /// step, so SetLdOutageRegionalValueAsync and SetRegionalValue compare and look up against
        /// the new country.
        /// </summary>
        public async Task SetRegion(RegionSelection selection)
        {
            _featureFlagCountry = selection?.Country;

            _localPrefs.Set(FeatureFlagCountryKey, _featureFlagCountry);

            // Runs when the status is unknown (null) or the client reports it is not initialized;
            // comparing with true treats both cases alike.
            if (LdOutageStatus?.IsLdClientInitialized != true) 
            {
                await SetLdOutageRegionalValueAsync();
            }
            // Configure the service and rebuild

            await ConfigureFeatureFlagServiceAsync(_featureFlagUserId, _featureFlagCountry);
        }

        /// <summary>
        /// Base defaults are written first and production ones second; both write through
        /// GetAppConfiguration.
        /// </summary>
        void SetEnvironmentConfiguration()
        {
            SetBaseAppConfig();
            SetAppConfigProd();
        }

        /// <summary>
        /// Registers defaults shared by every environment: the app name, the auth callback,
        /// deep-link routes, the resource bundle assembly and a few feature switches.
        /// </summary>
        void SetBaseAppConfig()
        {
            // Defaults - value can be any value, object encapsulates the type of object
            // the value key must match what is expected by the calling client
            var appOpts = new ApplicationOptions() {
                Name = "Integrated Diabetes Management"
            };

            var clientOpts = new LANBEREX.Docstore.Auth.ClientOptions() {
                AuthCallbackURL = "bdralrenorauth://callback",
                AuthIdTokenPropertyBase = "https://identity-claims.example/"
            };

            // Auth key for the outage fetch in SetLdOutageValueAsync; the environment setter that
            // runs afterwards sets the base URL.
            _ldDefaultValuesConfiguration.LdDefaultAuthKey = "YOUR_LD_DEFAULT_AUTH_KEY";

            // These values go on the shared _serviceOptions, which the environment setter
            // registers as a default afterwards.
            _serviceOptions.RequestRetry = 3;
            _serviceOptions.Timeout = 20000;
            _serviceOptions.ChatMessageLimit = 30;

            // Deep-link paths under the app scheme map to view model names. The empty path and
            // "home" both open the dashboard, and segments in braces such as {id} or {section} are
            // placeholders inside the path.
            var deepLinkerOptions = new DeepLinkerOptions() {
                Schemes = new List<DeepLinkerScheme>() {
                    new DeepLinkerScheme() {
                        AppScheme = "bdralrenor",
                        Version = "v0001",
                        Host = "",
                        NavMap = new Dictionary<string, string>() {
                            { "", "DashboardHomeViewModel" },
                            { "home", "DashboardHomeViewModel" },
                            { "chat", "RalrenorChatViewModel" },
                            { "learn", "LearnHomeViewModel" },
                            { "log", "LogDataViewModel" },
                            { "settings", "SettingsHomeViewModel" },
                            { "profile", "ProfileInfoViewModel" },
                            { "profile/{section}","ProfileInfoViewModel" },
                            { "reminders", "NotificationsRemindersViewModel" },
                            { "goals", "GoalsHomeViewModel" },
                            { "pair", "DeviceViewModel" },
                            { "logging", "LogDataViewModel" },
                            { "scanning", "UpcScannerViewModel" },
                            { "mealset", "FoodSwapPageViewModel" },
                            { "content","ArticleDetailsViewModel"},
                            { "content/{id}","ArticleDetailsViewModel"},
                            { "content/article/{id}","ArticleDetailsViewModel"},
                            { "content/video/{id}","ArticleDetailsViewModel"},
                            { "content/tutorial/{id}","ArticleDetailsViewModel"},
                            { "content/tip/{id}","ArticleDetailsViewModel"},
                            { "content/dialog/{id}","ArticleDetailsViewModel"},
                            { "content/topicplangroup/","CurriculumDetailsViewModel"},
                            { "programtopic","ProgramTopicHomepageViewModel"},
                            { "programtopic/article/{id}","ProgramTopicHomepageViewModel"},
                            { "content/dialog","CurriculumDetailsViewModel"}
                        }
                    }
                }
            };

            // Set resource bundle options
            var resBundleOpts = new ResourceBundleOptions() {
                ResourceBundleAssembly = "LANBEREX.IDM.Mobile",
            };

            var appConfig = GetAppConfiguration();
            appConfig.SetDefaultValue("appconfiguration-application-options", appOpts);
            appConfig.SetDefaultValue("appconfiguration-client-options", clientOpts);
            appConfig.SetDefaultValue("appconfiguration-deep-linker-options", deepLinkerOptions);
            appConfig.SetDefaultValue("appconfiguration-resource-bundle-options", resBundleOpts);
            // These feature switches keep the values set here until the flag service supplies its
            // own.
            appConfig.SetDefaultValue("a1c-settings-enabled", false);
            appConfig.SetDefaultValue("bg-log-enabled", true);
            appConfig.SetDefaultValue("pdr-enabled", true);
            appConfig.SetDefaultValue("appconfiguration-contentful-client-options", _contentfulClientOptions);
        }

        /// <summary>
        /// Test-environment variant that writes the same keys as the production setter. It uses
        /// test credentials, an SQE base URL and AppEnvironment SQETEST.
        /// </summary>
        void SetAppConfigSQE()
        {
            _serviceOptions.Authorization =
                    "YOUR_TEST_SERVICE_AUTHORIZATION_KEY";
            _serviceOptions.AppEnvironment = "SQETEST";


            _ldDefaultValuesConfiguration.BaseUrl = "https://api-sqe.example";

            var fbOpts = new FacebookOptions() {
                AppId = "YOUR_TEST_FACEBOOK_APP_ID",
                AppName = "Ralrenor - Test"
            };

            var appFlyerOpts = new AppsFlyerOptions() {
                    ApplicationID = "0127999999",
                    xUSApplicationID = "0127999999",
                    DeveloperID = "YOUR_APPSFLYER_DEV_KEY"
                };

            var googleFitConfiguration =
            new GoogleFitConfiguration() {
                AndroidClientId = "YOUR_SQE_ANDROID_GOOGLE_CLIENT_ID",
                iOSClientId = "YOUR_TEST_IOS_GOOGLE_CLIENT_ID",
                AndroidClientSecret = "",
                iOSClientSecret = "",
                AndroidRedirectUrl = "com.bd.dh.ralrenor.ReleaseSQETest:/oauthredirect",
                iOSRedirectUrl = "com.bd.dh.ralrenor:/oauthredirect"
            };

            var appConfig = GetAppConfiguration();
            appConfig.SetDefaultValue("appconfiguration-service-options", _serviceOptions);
            appConfig.SetDefaultValue("appconfiguration-facebook-options", fbOpts);
            appConfig.SetDefaultValue("appconfiguration-apps-flyer-options", appFlyerOpts);
            appConfig.SetDefaultValue("appconfiguration-google-fit-configurations", googleFitConfiguration);
            appConfig.SetDefaultValue("appconfiguration-contentful-client-options", _contentfulClientOptions);
        }

        /// <summary>
        /// Puts the authorization, AppEnvironment PROD and the outage base URL on the shared
        /// objects. It then registers the service, analytics, social login, fitness and content
        /// options as defaults.
        /// </summary>
        void SetAppConfigProd()
        {
            _serviceOptions.Authorization =
                    "YOUR_PROD_SERVICE_AUTHORIZATION_KEY";
            _serviceOptions.AppEnvironment = "PROD";

            _ldDefaultValuesConfiguration.BaseUrl = "https://api.example"; 
            var fbOpts = new FacebookOptions() {AppId = "YOUR_FACEBOOK_APP_ID",
                AppName = "IDM"
            };

            var appFlyerOpts = new AppsFlyerOptions() {
                    ApplicationID = "YOUR_IOS_APP_ID_US",
                    xUSApplicationID = "YOUR_IOS_APP_ID_OUS",
                    DeveloperID = "YOUR_APPSFLYER_DEV_KEY"
                };

            var googleFitConfiguration =
                new GoogleFitConfiguration() {
                    iOSClientId = "YOUR_IOS_GOOGLE_CLIENT_ID",
                    AndroidClientSecret = "",
                    iOSClientSecret = "",
                    iOSRedirectUrl = "com.bd.dh.ralrenor:/oauthredirect",
                    AndroidClientId = "YOUR_ANDROID_GOOGLE_CLIENT_ID",
                    AndroidRedirectUrl = "com.bd.dh.ralrenor:/oauthredirect"
                };

            var appConfig = GetAppConfiguration();
            appConfig.SetDefaultValue("appconfiguration-service-options", _serviceOptions);
            appConfig.SetDefaultValue("appconfiguration-apps-flyer-options", appFlyerOpts);
            appConfig.SetDefaultValue("appconfiguration-facebook-options", fbOpts);
            appConfig.SetDefaultValue("appconfiguration-apps-flyer-options", appFlyerOpts);
            appConfig.SetDefaultValue("appconfiguration-google-fit-configurations", googleFitConfiguration);
            appConfig.SetDefaultValue("appconfiguration-contentful-client-options", _contentfulClientOptions);
        }

        /// <summary>
        /// Builds on the CI setter and then overrides AppEnvironment and the outage base URL.
        /// Service options are registered again so the default shows FASTCITEST.
        /// </summary>
        private void SetAppConfigFastCI()
        {
            SetAppConfigCI();
            _serviceOptions.AppEnvironment = "FASTCITEST";
            var appOpts = GetAppConfiguration(); // Use existing app options
            appOpts.SetDefaultValue("appconfiguration-service-options", _serviceOptions);

            _ldDefaultValuesConfiguration.BaseUrl = "https://api-fastci.example";
        }

        /// <summary>
        /// CI variant of the environment setter, with test credentials, AppEnvironment CITEST and
        /// the CI outage base URL.
        /// </summary>
        private void SetAppConfigCI()
        {
            _serviceOptions.Authorization =
                "YOUR_TEST_SERVICE_AUTHORIZATION_KEY";
            _serviceOptions.AppEnvironment = "CITEST";

            _ldDefaultValuesConfiguration.BaseUrl = "https://api-ci.example";
            var fbOpts = new FacebookOptions() {
                AppId = "YOUR_TEST_FACEBOOK_APP_ID",
                AppName = "Ralrenor - Test"
            };

            var appFlyerOpts = new AppsFlyerOptions() {
                    ApplicationID = "0127999999",
                    xUSApplicationID = "0127999999",
                    DeveloperID = "YOUR_APPSFLYER_DEV_KEY"
                };

            var googleFitConfiguration =
            new GoogleFitConfiguration() {
                AndroidClientId = "YOUR_CI_ANDROID_GOOGLE_CLIENT_ID",
                AndroidRedirectUrl = "com.bd.dh.ralrenor.ReleaseCITest:/oauthredirect/",
                iOSClientId = "YOUR_TEST_IOS_GOOGLE_CLIENT_ID",
                AndroidClientSecret = "",
                iOSClientSecret = "",
                iOSRedirectUrl = "com.bd.dh.ralrenor:/oauthredirect"
            };

            var appConfig = GetAppConfiguration();
            appConfig.SetDefaultValue("appconfiguration-service-options", _serviceOptions);
            appConfig.SetDefaultValue("appconfiguration-facebook-options", fbOpts);
            appConfig.SetDefaultValue("appconfiguration-apps-flyer-options", appFlyerOpts);
            appConfig.SetDefaultValue("appconfiguration-google-fit-configurations", googleFitConfiguration);
            appConfig.SetDefaultValue("appconfiguration-contentful-client-options", _contentfulClientOptions);
        }

        /// <summary>
        /// Builds the attributes sent on every identify call. The locale comes from _locale, or
        /// from the PrimaryLocale preference when _locale is empty, and is cached once found.
        /// Locale is left out when both are empty, so the result then holds only AppVersion and
        /// AppEnvironment.
        /// </summary>
        private Dictionary<string, string> GetDefaultUserAttributes()
        {
            var attributes = new Dictionary<string, string>();
            attributes.Add(AppVersionKey, _systemInfo.GetApplicationVersion());
            // Reads the shared service options, so the value depends on whether an environment
            // setter has run yet.
            attributes.Add(AppEnvironmentKey, _serviceOptions.AppEnvironment);
            if (string.IsNullOrEmpty(_locale))
            {
                _locale = _localPrefs.Get("PrimaryLocale", string.Empty);
            }

            if (!string.IsNullOrEmpty(_locale))
            {
                attributes.Add("Locale", _locale);
            }

            return attributes;
        }

        /// <summary>
        /// Asks the server for the caller's country by IP and maps it onto the configured regions.
        /// Any exception is logged as a warning and reported as Failure with no region.
        /// </summary>
        public async Task<RegionSuggestionResult> GetSuggestedRegion()
        {
            RegionSelection regionResult = null;
            try
            {
                // If the service-options flag or its URL is missing, the null-conditional chain
                // yields null and the request goes to the bare path.
                var apiBaseUrl = GetAppConfiguration().GetJson("appconfiguration-service-options", default(ServiceOptions))?.BaseUrl?.Url;

               var key = GetAppConfiguration().GetString("management-auth-key");
               // With this option a failed request is logged and ignored. A null result skips
               // matching and gives Failure.
               var countryIso2Code = await _restService.Get<string>(apiBaseUrl + GetRegionFromIp, key,
                   RestOptions.IgnoreAndLogFailure);

               var regionFlags = GetAppConfiguration().GetJson<List<string>>("region-list", null);
               if(countryIso2Code != null)
               {
                   // Matching uses substrings and keeps scanning, so the last region-list entry
                   // contained in the returned code wins. Example: code "BR" with region-list
                   // ["US", "BR"] matches only BR and returns Success with the Brazil selection.
                   foreach (var region in regionFlags)
                   {
                       if (countryIso2Code.Contains(region))
                       {
                           regionResult = new RegionSelection();
                           // The lookup yields null when the matched code is one
                           // GetRegionSelection does not know. That leads to Failure unless a
                           // later entry matches.
                           regionResult = RegionList.FirstOrDefault(x => String.Equals(region, x.Country, StringComparison.InvariantCultureIgnoreCase));
                       }
                   }

                   if (regionResult != null)
                   {
                       return new RegionSuggestionResult(regionResult, RegionSuggestionResult.RegionSuggestionStatus.Success);
                   }
               }

                return new RegionSuggestionResult(regionResult, RegionSuggestionResult.RegionSuggestionStatus.Failure);
            }
            catch (Exception e)
            {
                _errorHandler?.LogWarning(this,"Failed to lookup suggested region", e);
                return new RegionSuggestionResult(null, RegionSuggestionResult.RegionSuggestionStatus.Failure);
            }
        }

        /// <summary>
        /// Uses the cached country and returns null when none is cached. When the code is not in
        /// RegionList, it logs an error with the flag user id and still returns null.
        /// </summary>
        public RegionSelection GetConfiguredRegion()
        {
            if (_featureFlagCountry == null)
            {
                return null;
            }

            var region = RegionList.FirstOrDefault(x => String.Equals(_featureFlagCountry, x.Country, StringComparison.InvariantCultureIgnoreCase));
            if (region == null)
            {
                Logger.Error("Invalid country set for _featureFlagCountry (" + _featureFlagCountry + ")",
                            new Dictionary<string, string>{{ "ffUserId", _featureFlagUserId }});
            }

            return region;
        }

        /// <summary>
        /// Starts identify with no country, then clears the cache and the preference before
        /// returning the pending task. Both are therefore null even before identify finishes.
        /// </summary>
        public Task ClearRegion()
        {
            var configureTask = ConfigureFeatureFlagServiceAsync(_featureFlagUserId, null);
            _featureFlagCountry = null;
            _localPrefs.Set(FeatureFlagCountryKey, _featureFlagCountry);

            return configureTask;
        }

        /// <summary>
        /// Checks only the cached country. It reflects the last Build, SetRegion, ClearRegion,
        /// migration or SelectedCountry read rather than reading preferences directly.
        /// </summary>
        public bool IsRegionConfigured()
        {
            return _featureFlagCountry != null;
        }

        /// <summary>
        /// A null user never counts as pre-globalization. Otherwise the result is true when
        /// CompareVersions returns a negative value for the user's start version against 1.14.0.
        /// </summary>
        public bool IsPreGlobalizationUser(IdmUser user)
        {
            if (user == null) return false;
            return _systemInfo.CompareVersions(user.StartVersion, "1.14.0") < 0;
        }

        /// <summary>
        /// These pass straight to the flag service and skip GetAppConfiguration, so they do not
        /// check whether Build has run.
        /// </summary>
        public Task AddUserAttributes(List<KeyValuePair<string, string>> attributes)
        {
            return _featureFlagService.AddUserAttributes(attributes);
        }

        public Task AddUserAttribute(string key, string value)
        {
            return _featureFlagService.AddUserAttribute(key, value);
        }
        
        /// <summary>
        /// In Sequence, LD outage key is set in setting-screen, set the outage value in featureflag service's value-list
        /// Also, set the Region vals service has got
        /// </summary>
        public async Task SetLdOutageValueAsync()
        {
            try
            {
                // Cache LD flag value for Outage
                if (_ldMobileDefaultValues != null)
                {
                    return;
                }

                // Fetched from the configured base URL with the default auth key. A null result
                // leaves the cache empty, so a later call tries again.
                _ldMobileDefaultValues = await _launchDarklyService.GetLaunchDarklyOutageValue<LdMobileDefaultValues>(_ldDefaultValuesConfiguration.BaseUrl, _ldDefaultValuesConfiguration.LdDefaultAuthKey);

                if (_ldMobileDefaultValues != null)
                {
                    // The JSON round trip turns the typed object into a key-value map of Json.NET
                    // tokens or primitives, which the type checks below inspect.
                    var ldObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(_ldMobileDefaultValues));

                    foreach (var item in ldObject)
                    {
                        // Acts only on the region-vals entry and ignores every other key.
                        SetRegionalValue(item);

                        // Arrays other than region-vals become string lists. region-vals itself
                        // falls to the last branch, so its raw array is stored as a default too.
                        if (item.Value.GetType() == typeof(JArray) && !item.Key.Equals("region-vals"))
                        {
                            ConvertJArrayToList(item);
                        }
                        else if (item.Value.GetType() == typeof(Int64))
                        {
                            // Whole numbers arrive as Int64 after the round trip and are stored as
                            // int.
                            ConvertInt64ToInt32(item);
                        }
                        else
                        {
                            _featureFlagService.SetDefaultValue(item.Key, item.Value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including an overflow in ConvertInt64ToInt32, stops the loop, and
                // defaults already set stay in place.
                Logger.Error("Error while saving ldMobileDefaultValues in defaultValues (Dictionary) of featureFlagService ", e);
            }
        }
        
        /// <summary>
        /// This method called when updateAppconfig method get called
        /// Update only region specific values to featureflag service's defaultValue
        /// </summary>
        public async Task SetLdOutageRegionalValueAsync()
        {
            try
            {
                var countryValue = GetAppConfiguration().GetString("country");
                if (_ldMobileDefaultValues == null)
                {
                    await SetLdOutageValueAsync();
                    return;
                }
                // The country flag is compared case sensitively with the stored preference;
                // SetRegion writes the new country before this runs.
                if (countryValue != null && countryValue.Equals(_localPrefs.Get(FeatureFlagCountryKey, (string)null)))
                {
                    return;
                }
                var ldObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(_ldMobileDefaultValues));

                foreach (var item in ldObject)
                {
                    SetRegionalValue(item);

                }
            }
            catch(Exception e)
            {
                Logger.Error("Error while updating selected Region in defaultValues (Dictionary) of featureFlagService ", e);
            }
        }

        /// <summary>
        /// Handles only the region-vals entry. It parses the list, picks the entry for the stored
        /// country (or US when none is stored) by exact match, and turns each of that entry's
        /// properties into a default. If no entry matches, the selected value serializes to null,
        /// the dictionary is null and the loop throws; the callers' catch blocks log this.
        /// </summary>
        private void SetRegionalValue(KeyValuePair<string, object> ldDefaultItem)
        {
            if (ldDefaultItem.Key.Equals("region-vals"))
            {
                string country = _localPrefs.Get(FeatureFlagCountryKey, (string)null) ?? "US";
                var regionalValues = JsonConvert.DeserializeObject<List<RegionalValues>>(ldDefaultItem.Value.ToString()); // "region-vals" is list of RegionalValues object
                var ldObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(
                    JsonConvert.SerializeObject(regionalValues.FirstOrDefault(x => x.Country == country))); // Deserialize only selected region of the "region-vals"
                foreach (var item in ldObject)
                {
                    // Arrays become string lists and Int64 values become int, as in the top-level
                    // loop; these type checks run before the key checks below.
                    if (item.Value.GetType() == typeof(JArray))
                    {
                        ConvertJArrayToList(item);
                    }
                    else if (item.Value.GetType() == typeof(Int64))
                    {
                        ConvertInt64ToInt32(item);
                    }
                    else if (item.Key.Equals("appconfiguration-client-auth-options"))
                    {
                        // These three keys are rebuilt into their typed options classes. If the
                        // value is not a JObject, the as-cast gives null and the call throws.
                        var clientOptions = (item.Value as JObject).ToObject<LANBEREX.Common.Mobile.Core.Services.Auth.ClientOptions>();
                        _featureFlagService.SetDefaultValue(item.Key, clientOptions);
                    }
                    else if (item.Key.Equals("appconfiguration-service-options"))
                    {
                        var serviceOptions = (item.Value as JObject).ToObject<ServiceOptions>();
                        _featureFlagService.SetDefaultValue(item.Key, serviceOptions);
                    }
                    else if (item.Key.Equals("sync-gateway-options"))
                    {
                        var appServiceOptions = (item.Value as JObject).ToObject<AppServiceOptions>();
                        _featureFlagService.SetDefaultValue(item.Key, appServiceOptions);
                    }
                    else
                    {
                        _featureFlagService.SetDefaultValue(item.Key, item.Value);
                    }

                }
            }
        }

        /// <summary>
        /// Converts through the decimal string, so a value outside int range throws an
        /// OverflowException rather than wrapping. For example, 20000 becomes 20000, while
        /// 3000000000 throws.
        /// </summary>
        private void ConvertInt64ToInt32(KeyValuePair<string, object> item)
        {
            var int64Value = (long)item.Value;
            int int32Value = int.Parse(int64Value.ToString());
            _featureFlagService.SetDefaultValue(item.Key, int32Value);
        }

        /// <summary>
        /// Each array element is converted to a string before the list is stored under the same
        /// key.
        /// </summary>
        private void ConvertJArrayToList(KeyValuePair<string, object> item)
        {
            var jArrayValue = (JArray)item.Value;
            var listStringValue = jArrayValue.ToObject<List<string>>();
            _featureFlagService.SetDefaultValue(item.Key, listStringValue);
        }
    }
}
