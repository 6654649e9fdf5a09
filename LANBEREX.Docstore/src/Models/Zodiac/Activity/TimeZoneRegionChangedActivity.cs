/*
 * An activity event that carries a time zone region name, with its JSON conversion routed through
 * ActivityDeserializer.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class TimeZoneRegionChangedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "RegionName")]
        public string RegionName { get; set; }
    }
}
