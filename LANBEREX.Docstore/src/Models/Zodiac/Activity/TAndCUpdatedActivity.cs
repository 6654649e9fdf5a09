/*
 * Activity event recording a terms and conditions update: whether it was accepted, and the version
 * string.
 */
using Newtonsoft.Json;
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class TAndCUpdatedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "Accepted")]
        public bool Accepted { get; set; }
        [JsonProperty(PropertyName = "Version")]
        public string Version { get; set; }
    }
}
