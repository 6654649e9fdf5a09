/*
 * Activity event recording that the language setting changed, holding the new language name.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class LanguageChangedActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "LanguageName")]
        public string LanguageName { get; set; }
    }
}
