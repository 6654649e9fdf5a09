/*
 * Pairs a LoggingEntryType with its value and reading time; Json.NET serializes ReadingTime
 * through the custom DateTimeConverter.
 */
using System;
using Newtonsoft.Json;
using LANBEREX.IDM.Mobile.Enums.Engagement;
using LANBEREX.IDM.Mobile.Serialization;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    public class LoggingEntry
    {
        public LoggingEntryType Type { get; set; }

        public LoggingEntryValue Value { get; set; }

        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime ReadingTime { get; set; }
    }
}
