/*
 * Activity event recording a new low reservoir threshold, stored as a non-nullable decimal.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class LowReservoirChangedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "LowReservoirThreshold")]
        public decimal LowReservoirThreshold { get; set; }
    }
}
