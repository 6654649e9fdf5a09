/*
 * Holds the auth client's authority URL, client id, callback URL, audience and id-token property
 * base, bound by Newtonsoft.Json to the short JSON names authUrl, authId, authCbUrl, authAud and
 * authIdTknProp.
 */
using Newtonsoft.Json;

namespace LANBEREX.Common.Mobile.Core.Services.Auth
{
    public class ClientOptions
    {
        [JsonProperty(PropertyName = "authUrl")]
        public string AuthorityURL { get; set; }

        [JsonProperty(PropertyName = "authId")]
        public string AuthClientId { get; set; }

        [JsonProperty(PropertyName = "authCbUrl")]
        public string AuthCallbackURL { get; set; }

        [JsonProperty(PropertyName = "authAud")]
        public string AuthAudience { get; set; }

        [JsonProperty(PropertyName = "authIdTknProp")]
        public string AuthIdTokenPropertyBase { get; set; }
    }
}
