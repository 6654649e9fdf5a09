/*
 * An activity event holding a time zone and a UTC time, both kept as unparsed strings and
 * converted through ActivityDeserializer.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class TimeZoneUpdatedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "TimeZone")]
        public string TimeZone { get; set; }
        [JsonProperty(PropertyName = "UTCTime")]
        public string UTCTime { get; set; }        
    }
}
