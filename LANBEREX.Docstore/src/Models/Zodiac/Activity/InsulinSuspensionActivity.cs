/*
 * Activity event for an insulin suspension, with an optional duration, the basal program active at
 * the time, and an active flag.
 */
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class InsulinSuspensionActivity : ActivityEvent
    {
        /// <summary>
        /// Stored under the JSON key TimeSpan, not Duration, and existing documents depend on that
        /// key.
        /// </summary>
        [JsonProperty(PropertyName = "TimeSpan")]
        public TimeSpan? Duration { get; set; }
        [JsonProperty(PropertyName = "ActiveBasalProgramName")]
        public string ActiveBasalProgramName { get; set; }
        [JsonProperty(PropertyName = "IsActive")]
        public bool IsActive { get; set; }
    }
}
