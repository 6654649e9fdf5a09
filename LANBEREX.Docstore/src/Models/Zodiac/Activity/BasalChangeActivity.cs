/*
 * Activity event for a change to a basal program, carrying the same name, rate list and units
 * fields as BasalActivity plus a change kind, but no active flag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class BasalChangeActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "ProgramName")]
        public string ProgramName { get; set; }
        [JsonProperty(PropertyName = "Rates")]
        public List<BasalRate> Rates { get; set; }
        [JsonProperty(PropertyName = "UnitsToBeAdministered")]
        public double UnitsToBeAdministered { get; set; }
        [JsonProperty(PropertyName = "ChangeType")]
        public BasalChangeType ChangeType { get; set; }
    }
}
