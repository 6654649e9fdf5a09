/*
 * Activity event recording that the country setting changed, holding the new country name as a
 * string.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class CountryChangedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "CountryName")]
        public string CountryName { get; set; }
    }
}
