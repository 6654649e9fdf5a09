/*
 * Activity event recording a patch status change, with the new status stored under the
 * StatusChanged key.
 */
using Newtonsoft.Json;
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class PatchStatusActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "StatusChanged")]
        public PatchStatus StatusChanged { get; set; }
    }
}
