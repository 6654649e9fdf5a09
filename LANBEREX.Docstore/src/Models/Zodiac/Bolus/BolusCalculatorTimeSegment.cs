/*
 * Value types for the bolus calculator settings: time-of-day segments for target glucose,
 * insulin-to-carb ratio and correction factor, plus a single minimum glucose value. Each ToString
 * formats the start and end times through ToFormattedDateString and attaches a unit. For
 * glucose-based values it builds a BDQuantity to do so.
 */
using System;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Utilities;
using UnitOfMeasure = LANBEREX.Docstore.Fhir.UnitOfMeasure;

namespace LANBEREX.Docstore.Models.Zodiac.Bolus
{
    public class TargetBG : ITimeSegment
    {
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public int TargetBgValue { get; set; }

        /// <summary>
        /// Only TargetBG defines value equality, comparing the value, start and end. The other
        /// segment classes compare by reference.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is TargetBG targetBg))
            {
                return false;
            }

            return targetBg.TargetBgValue == this.TargetBgValue &&
                   targetBg.StartTime == this.StartTime &&
                   targetBg.EndTime == this.EndTime;
        }
        
        /// <summary>
        /// Hashes the same three fields that Equals compares, so equal segments give equal hashes;
        /// for example, a value of 100 from 6h to 12h hashes the string "100-06:00:00-12:00:00".
        /// </summary>
        public override int GetHashCode()
        {
            return $"{this.TargetBgValue}-{this.StartTime}-{this.EndTime}".GetHashCode();
        }

        public override string ToString()
        {
            return $"{StartTime.ToFormattedDateString()} - {EndTime.ToFormattedDateString()} ({new BDQuantity(TargetBgValue, UnitOfMeasure.MilligramsPerDeciliter)})";
        }
    }

    /// <summary>
    /// Single glucose value with no time range, shown in mg/dL.
    /// </summary>
    public class MinimumBG
    {
        public int MinimumBgValue { get; set; }

        public override string ToString()
        {
            return new BDQuantity(MinimumBgValue, UnitOfMeasure.MilligramsPerDeciliter).ToString();
        }
    }

    public class InsulinToCarbRatio : ITimeSegment
    {
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public decimal InsulinToCarbRatioValue { get; set; }

        public override string ToString()
        {
            // The ratio is a decimal printed directly next to the grams-per-unit label, not
            // wrapped in a BDQuantity.
            return $"{StartTime.ToFormattedDateString()} - {EndTime.ToFormattedDateString()} ({InsulinToCarbRatioValue} {UnitOfMeasure.GramsPerInsulinUnit})";
        }
    }

    public class CorrectionFactor : ITimeSegment
    {
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        /// <summary>
        /// Integer glucose drop per insulin unit, shown in mg/dL per insulin unit.
        /// </summary>
        public int CorrectionFactorValue { get; set; }

        public override string ToString()
        {
            // Takes its unit from FhirHelperUnits rather than from the UnitOfMeasure alias that
            // the other segments use.
            return $"{StartTime.ToFormattedDateString()} - {EndTime.ToFormattedDateString()} ({new BDQuantity(CorrectionFactorValue, FhirHelperUnits.MilligramsPerDeciliterPerInsulinUnit)})";
        }
    }
}
