/*
 * Insulin action duration setting: an active flag and an optional time span.
 */
using System;

namespace LANBEREX.Docstore.Models.Zodiac.Bolus
{
    public class DurationOfInsulinAction
    {
        public bool IsActive { get; set; }
        public TimeSpan? DurationHours { get; set; }
    }
}
