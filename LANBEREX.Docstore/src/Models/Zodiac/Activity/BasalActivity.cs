/*
 * Activity event describing a basal program: its name, its list of rates, the total units to be
 * given, and whether it is active, each stored under a matching JSON key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class BasalActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "ProgramName")]
        public string ProgramName { get; set; }
        [JsonProperty(PropertyName = "Rates")]
        public List<BasalRate> Rates { get; set; }
        [JsonProperty(PropertyName = "UnitsToBeAdministered")]
        public double UnitsToBeAdministered { get; set; }
        [JsonProperty(PropertyName = "IsActive")]
        public bool IsActive { get; set; }
    }
}
