/*
 * Activity event recording a change of maximum basal, keeping the old and new limits as nullable
 * decimals so that either can be absent.
 */
using Newtonsoft.Json;
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class MaxBasalUpdatedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "OldMaxBasal")]
        public decimal? OldMaxBasal { get; set; }
        [JsonProperty(PropertyName = "NewMaxBasal")]
        public decimal? NewMaxBasal { get; set; }
    }
}
