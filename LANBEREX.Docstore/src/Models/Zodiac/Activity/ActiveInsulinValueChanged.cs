/*
 * Records a change of active insulin as an activity event, holding the old and new values as
 * nullable time spans that are read and written through the activity JSON converter.
 */
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class ActiveInsulinValueChanged : ActivityEvent
    {
        [JsonProperty(PropertyName = "OldActiveInsulinValue")]
        public TimeSpan? OldActiveInsulinValue { get; set; }

        [JsonProperty(PropertyName = "NewActiveInsulinValue")]
        public TimeSpan? NewActiveInsulinValue { get; set; }

        public ActiveInsulinValueChanged() : base()
        {
        }
    }
}
