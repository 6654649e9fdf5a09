/*
 * Describes one row of a log list, which GroupedDoseEvent groups under a date heading: its type,
 * optional time, dosage and units, slots for the source dose, glucose or step entry, and two
 * display flags.
 */
using System;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    public class LogInfo
    {
        public string LogType { get; set; }

        public LogDataType Type { get; set; }

        /// <summary>
        /// Nullable, so a row can exist without a time.
        /// </summary>
        public DateTimeOffset? TimeStamp { get; set; }

        public decimal Dosage { get; set; }

        public string Units { get; set; }

        public IDoseEvent DoseEvent { get; set; }

        public BloodGlucoseLogEntry BloodGlucoseLogEntry { get; set; }

        public StepCountEntry StepCountEntry { get; set; }

        public bool IsSeperatorVisible { get; set; }

        public bool IsInjectionSitesAvailable { get; set; }
    }
}
