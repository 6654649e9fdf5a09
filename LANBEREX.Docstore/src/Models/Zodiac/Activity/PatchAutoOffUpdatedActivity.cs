/*
 * Activity event recording the patch auto-off setting: whether it is turned on, and an integer
 * hour count that is stored whether the setting is on or off.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class PatchAutoOffUpdatedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "IsPatchAutoOffTurnedOn")]
        public bool IsPatchAutoOffTurnedOn { get; set; }
        [JsonProperty(PropertyName = "PatchAutoOffHours")]
        public int PatchAutoOffHours { get; set; }
    }
}
