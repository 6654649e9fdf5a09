/*
 * Activity event recording a change of patch expiration, given as a double hour count so
 * fractional hours can be stored.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class PatchExpirationChangedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "PatchExpirationInHours")]
        public double PatchExpirationInHours { get; set; }
    }
}
