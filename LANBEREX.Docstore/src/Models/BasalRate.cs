/*
 * One basal segment: a units-per-hour rate between a start and an end time.
 */
namespace LANBEREX.Docstore.Models
{
    using System;

    public class BasalRate
    {
        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public decimal UnitsPerHour { get; set; }
    }
}
