/*
 * Holds one reading, the time it was taken, and an hourly breakdown of integer activity log
 * entries.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models
{

    public class HealthPlatformDataModel
    {
        public BDQuantity Reading { get; set; }
        public DateTimeOffset TimeStamp { get; set; }
        public List<FhirEventObservation.EventTimeseriesLogEntry<int>> HourlyActivityBreakdown { get; set; }
    }
}
