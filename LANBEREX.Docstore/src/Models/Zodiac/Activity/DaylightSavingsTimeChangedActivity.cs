/*
 * Activity event recording a daylight saving time change, with a flag that says whether it is now
 * on.
 */
using Newtonsoft.Json;
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class DaylightSavingsTimeChangedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "IsDayLightSavingsOn")]
        public bool IsDayLightSavingsOn { get; set; }
    }
}
