using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// A blood glucose target range as the user set it at one time. MinTimeRange and MaxTimeRange
    /// are the span a chart shows the range over; they are not stored.
    /// </summary>
    public class BGTargetRange
    {
        [JsonProperty("timestamp")]
        public DateTimeOffset DateTimeOffset { get; set; }

        [JsonProperty("targetBgLow")]
        public BDQuantity TargetBgLow { get; set; }

        [JsonProperty("targetBgHigh")]
        public BDQuantity TargetBgHigh { get; set; }

        [JsonIgnore]
        public DateTimeOffset MinTimeRange { get; set; }

        [JsonIgnore]
        public DateTimeOffset MaxTimeRange { get; set; }

        public BGTargetRange()
        {
        }

        public BGTargetRange(DateTimeOffset dateTimeOffset, BDQuantity targetBgLow, BDQuantity targetBgHigh)
        {
            DateTimeOffset = dateTimeOffset;
            TargetBgLow = targetBgLow;
            TargetBgHigh = targetBgHigh;
        }
    }
}
