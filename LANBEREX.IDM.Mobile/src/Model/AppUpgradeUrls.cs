using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.Model
{
    /// <summary>
    /// Store links read from JSON; the property names must match the keys exactly, including
    /// "iOs_store_url".
    /// </summary>
    public class AppUpgradeUrls
    {
        /// <summary>
        /// store or app store url for android
        /// </summary>
        [JsonProperty("android_store_url")]
        public string AndroidStoreUrl {get;set;}

        /// <summary>
        /// store or app store url for iOS
        /// </summary>
       [JsonProperty("iOs_store_url")]
        public string iOSStoreUrl {get;set;}
    }
}
