/*
 * Pairs a key with a URL, serialized by Json.NET under the names "key" and "url".
 */
namespace LANBEREX.Docstore.Models
{
    using Newtonsoft;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Serialization;

    public class ApiKeyUrl
    {
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
    }
}
