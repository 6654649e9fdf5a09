/*
 * Activity event recording a change of time format, stored as a plain integer code.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class TimeFormatChangedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "TimeFormat")]
        public int TimeFormat { get; set; }
    }
}
