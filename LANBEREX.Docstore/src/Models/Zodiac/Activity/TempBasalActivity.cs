/*
 * Activity event for a temporary basal: the program name, percentage, units per hour, a
 * non-nullable duration, and flags for whether it is running and whether it was completed.
 */
using Newtonsoft.Json;
using System;
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class TempBasalActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "ProgramName")]
        public string ProgramName { get; set; }
        [JsonProperty(PropertyName = "Percentage")]
        public decimal Percentage { get; set; }
        [JsonProperty(PropertyName = "UnitsPerHour")]
        public decimal UnitsPerHour { get; set; }
        [JsonProperty(PropertyName = "Duration")]
        public TimeSpan Duration { get; set; }
        [JsonProperty(PropertyName = "IsActive")]
        public bool IsActive { get; set; }
        [JsonProperty(PropertyName = "WasCompleted")]
        public bool WasCompleted { get; set; }
        /// <summary>
        /// A separately stored value; nothing in this class ties it to UnitsPerHour or Percentage.
        /// </summary>
        [JsonProperty(PropertyName = "AdjustedUnitsPerHour")]
        public decimal AdjustedUnitsPerHour { get; set; }
    }
}
