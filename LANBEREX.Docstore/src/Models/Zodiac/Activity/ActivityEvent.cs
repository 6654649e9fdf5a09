/*
 * Base for the activity events: a timestamp plus two device serial numbers, with a Type value that
 * names the concrete class.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class ActivityEvent
    {
        public const string TypeProperty = "Type";
        /// <summary>
        /// Computed from the runtime class name and get-only, so renaming a subclass changes the
        /// Type string it serializes.
        /// </summary>
        [JsonProperty(PropertyName = "Type")]
        public string Type => GetType().Name;

        [JsonProperty(PropertyName = "Timestamp")]
        public System.DateTimeOffset Timestamp { get; set; }
        [JsonProperty(PropertyName = "WcSerialNumber")]
        public string WcSerialNumber { get; set; }
        [JsonProperty(PropertyName = "IddSerialNumber")]
        public string IddSerialNumber { get; set; }
    }
}
