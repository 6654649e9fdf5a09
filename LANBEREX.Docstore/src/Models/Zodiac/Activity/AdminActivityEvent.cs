/*
 * Activity event that adds an administrative event kind, serialized under the EventType key.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class AdminActivityEvent : ActivityEvent
    {
        [JsonProperty(PropertyName = "EventType")]
        public AdminEventType EventType { get; set; }
    }
}
