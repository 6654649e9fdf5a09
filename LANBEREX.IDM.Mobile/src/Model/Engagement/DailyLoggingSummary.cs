/*
 * Gathers one day's blood glucose entries, general logging entries and step count entries, plus
 * the dates that have entries, under a single timestamp.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Serialization;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    public class DailyLoggingSummary
    {
        /// <summary>
        /// Json.NET reads and writes this value through the custom DateTimeConverter instead of its
        /// default date handling.
        /// </summary>
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTimeOffset DateTime { get; set; }

        public IEnumerable<BloodGlucoseLogEntry> BloodGlucoseLoggingEntries { get; set; }

        public IEnumerable<LoggingEntry> LoggingEntries { get; set; }

        public IEnumerable<StepCountEntry> StepCountEntries { get; set; }

        public IEnumerable<DateTimeOffset> DatesOfEntries { get; set; }
    }
}
