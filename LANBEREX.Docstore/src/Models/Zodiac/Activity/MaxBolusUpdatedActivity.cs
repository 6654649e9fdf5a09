/*
 * Activity event recording a change of maximum bolus. Unlike the basal counterpart, the old and
 * new limits are non-nullable decimals that default to 0.
 */
using Newtonsoft.Json;
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class MaxBolusUpdatedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "OldMaxBolus")]
        public decimal OldMaxBolus { get; set; }
        [JsonProperty(PropertyName = "NewMaxBolus")]
        public decimal NewMaxBolus { get; set; }
    }
}
