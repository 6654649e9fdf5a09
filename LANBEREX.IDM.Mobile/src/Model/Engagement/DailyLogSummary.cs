/*
 * Gathers one day's log data under one timestamp: LogInfo rows, dose events, blood glucose entries
 * and step count entries, all as public fields.
 */
using System;
using System.Collections.Generic;

using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    public class DailyLogSummary
    {
        public DateTimeOffset DateTime { get; set; }

        public List<LogInfo> LogEvents;

        public IList<IDoseEvent> DoseEvents;

        public IEnumerable<BloodGlucoseLogEntry> BloodGlucoseLogEntries;

        public IEnumerable<StepCountEntry> StepCountEntries;
    }
}
