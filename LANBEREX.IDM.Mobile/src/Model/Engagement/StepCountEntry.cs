/*
 * Holds a daily step count record; the second constructor copies the id, time and log entries from
 * a StepCountEvent and turns its decimal value into whole steps.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Models;
using static LANBEREX.Docstore.Models.FhirEventObservation;
using Hl7.Fhir.Model;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    public class StepCountEntry
    {
        public string Id { get; set; }
        public int StepCount { get; set; }
        public IEnumerable<EventTimeseriesLogEntry<int>> LogEntries { get; set; }

        public DateTimeOffset DateTime { get; set; }
        public StepCountEntry() { }
        public StepCountEntry(StepCountEvent stepCountEvent)
        {
            Id = stepCountEvent.Id;

            // A null value leaves StepCount at 0; otherwise the cast truncates toward zero, so
            // 1234.7 becomes 1234.
            decimal? dailyStepCount = stepCountEvent.GetValue();
            if(dailyStepCount != null)
            {
                StepCount = (int)dailyStepCount;
            }
            DateTime = (DateTimeOffset)stepCountEvent.TimeStamp;
            LogEntries = stepCountEvent.LogEntries;
        }
    }
}
