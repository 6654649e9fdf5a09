/*
 * Maps a JSON document of mobile app defaults, written with hyphenated keys, onto typed classes. A
 * single top-level document holds version lists and content ids plus a list of per-region values,
 * and each region carries nested service and authentication options.
 */
using LANBEREX.Docstore.Auth;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Null-valued properties are left out when serializing, so unset fields do not appear in the
    /// written document.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class LdMobileDefaultValues : DocBaseModel
    {
        public const string IdPrefix = "ld";
        public const string IdSuffix = "default";
        private const string Dot = ".";


        /// <summary>
        /// The C# property names can change freely, but changing a PropertyName stops existing
        /// documents from being read into that property.
        /// </summary>
        [JsonProperty(PropertyName = "app-unsupported-versions")]
        public List<string> AppUnsupportedVersions { get; set; }
        
        [JsonProperty(PropertyName = "region-list")]
        public List<string> RegionList { get; set; }

        [JsonProperty(PropertyName = "privacy-content-master-id")]
        public string PrivacyContentMasterId { get; set; }

        [JsonProperty(PropertyName = "tnc-content-master-id")]
        public string TncContentMasterId { get; set; }

        [JsonProperty(PropertyName = "management-auth-key")]
        public string ManagementAuthKey { get; set; }

        [JsonProperty(PropertyName = "region-vals")]
        public List<RegionalValues> RegionalValues { get; set; }

        [JsonProperty(PropertyName = "reserved-content-ids-onboarding")]
        public string ReservedContentIdsOnboarding { get; set; }

        public LdMobileDefaultValues()
        {
            // Every instance gets the same id, ld..default, so all of them address one shared
            // document.
            Id = CreateId();
        }

        public static string CreateId()
        {
            return IdPrefix + Dot + Dot + IdSuffix;
        }

    }

    /// <summary>
    /// Unlike the classes around it, this one has no null-skipping attribute, so its null
    /// properties are written out unless the serializer settings drop them.
    /// </summary>
    public class RegionalValues
    {
        [JsonProperty(PropertyName = "supported-languages")]
        public List<string> SupportedLanguages { get; set; }

        [JsonProperty(PropertyName = "appconfiguration-service-options")]
        public ServiceOptions AppConfigurationServiceOptions { get; set; }

        /// <summary>
        /// When the key is missing from the JSON this reads as 0, and GoalsEnabled likewise reads
        /// as false.
        /// </summary>
        [JsonProperty(PropertyName = "slim-sync-max-timeout")]
        public int SlimSyncMaxTimeout { get; set; }

        [JsonProperty(PropertyName = "appconfiguration-client-auth-options")]
        public AppConfigurationClientAuthOptions AppConfigurationClientAuthOptions { get; set; }

        [JsonProperty(PropertyName = "privacy-notice-fallback")]
        public string PrivacyNoticeFallback { get; set; }

        [JsonProperty(PropertyName = "terms-and-conditions-fallback")]
        public string TermsAndConditionsFallback { get; set; }

        [JsonProperty(PropertyName = "country")]
        public string Country { get; set; }

        [JsonProperty(PropertyName = "goals-enabled")]
        public bool GoalsEnabled { get; set; }

        [JsonProperty(PropertyName = "init-channels")]
        public List<string> InitChannels { get; set; }

        [JsonProperty(PropertyName = "sync-gateway-options")]
        public AppServiceOptions SyncGatewayOptions { get; set; }

    }

    /// <summary>
    /// The explicit names already match the property names, which pins the keys against naming
    /// strategies such as camel casing.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class AppConfigurationClientAuthOptions
    {
        [JsonProperty(PropertyName = "authAud")]
        public string authAud { get; set; }
        
        [JsonProperty(PropertyName = "authCbUrl")]
        public string authCbUrl { get; set; }
        
        [JsonProperty(PropertyName = "authId")]
        public string authId { get; set; }
        
        [JsonProperty(PropertyName = "authIdTknProp")]
        public string authIdTknProp { get; set; }
        
        [JsonProperty(PropertyName = "authUrl")]
        public string authUrl { get; set; }
    }
}
