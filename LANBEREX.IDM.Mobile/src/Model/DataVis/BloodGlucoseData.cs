/*
 * Summarises blood glucose log entries from daily summaries into an average, low, in-range and
 * high counts and percentages, and the latest reading. CalculateStatsData is the entry point. It
 * converts the thresholds to the user's unit, builds an instance, then sums and classifies every
 * entry and fills in the results. GetAverageRange then compares the stored Average against the
 * thresholds held in the private fields. It can only give a range when both thresholds were passed
 * to the constructor.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums.Engagement;
using LANBEREX.IDM.Mobile.Model.Engagement;

namespace LANBEREX.IDM.Mobile.Model.DataVis
{
    public class BloodGlucoseData
    {
        public enum BGLevelRange
        {
            NONE,
            HIGH,
            NORMAL,
            LOW
        }

        /// <summary>
        /// Starts at -1 as a no-data marker, and GetAverageRange reports NONE while the value is
        /// not above -1.
        /// </summary>
        public BDQuantity Average { get; set; }

        /// <summary>
        /// Share of all counted entries, rounded to one decimal, and 0 when the bucket is empty.
        /// One entry in each bucket gives 33.3 each, so the three can sum to 99.9.
        /// </summary>
        public double LowPercentage { get; set; }
        public double InRangePercentage { get; set; }
        public double HighPercentage { get; set; }

        public double LowTotal { get; set; }
        public double InRangeTotal { get; set; }
        public double HighTotal { get; set; }

        /// <summary>
        /// Thresholds in the preferred unit, set only by the constructor. GetAverageRange needs
        /// both of them.
        /// </summary>
        private BDQuantity InRangeLowerQuantity;

        private BDQuantity InRangeUpperQuantity;

        public DateTimeOffset MostRecentDate;
        public BDQuantity MostRecentValue;


        /// <summary>
        /// Below the lower bound is LOW and above the upper bound is HIGH. Both bounds themselves
        /// count as NORMAL, so with 70 and 180 an average of 180 is NORMAL.
        /// </summary>
        public BloodGlucoseData.BGLevelRange GetAverageRange()
        {
            if (Average != null
                && Average.Value > -1
                && InRangeLowerQuantity != null
                && InRangeUpperQuantity != null)
            {
                if (Average < InRangeLowerQuantity)
                {
                    return BGLevelRange.LOW;
                }
                else if (Average > InRangeUpperQuantity)
                {
                    return BGLevelRange.HIGH;
                }

                return BGLevelRange.NORMAL;
            }

            return BGLevelRange.NONE;
        }

        public BloodGlucoseData(BDQuantity bgThresholdLow, BDQuantity bgThresholdHigh)
        {
            this.InRangeLowerQuantity = bgThresholdLow;
            this.InRangeUpperQuantity = bgThresholdHigh;

            // With a null lower threshold Average stays null, which GetAverageRange also treats as
            // NONE.
            if (InRangeLowerQuantity != null)
            {
                // Initially set the average to be -1
                Average = new BDQuantity(-1, InRangeLowerQuantity.TheUnit());
            }
        }

        public static BloodGlucoseData CalculateStatsData(IList<DailyLoggingSummary> loggingSummaries, UnitOfMeasure userPreferredUnit, BDQuantity bgThresholdLow, BDQuantity bgThresholdHigh)
        {
            BloodGlucoseData data = new BloodGlucoseData(bgThresholdLow.ConvertTo(userPreferredUnit), bgThresholdHigh.ConvertTo(userPreferredUnit));

            BDQuantity fullAverage = new BDQuantity(0, userPreferredUnit);

            int totalQuantityCount = 0;
            int totalLowCount = 0;
            int totalInRange = 0;
            int totalHigh = 0;

            BloodGlucoseLogEntry mostRecentBG = null;

            foreach (var dailyLogging in loggingSummaries)
            {
                if (dailyLogging.BloodGlucoseLoggingEntries != null)
                {
                    foreach (BloodGlucoseLogEntry bgLoggingEntry in dailyLogging.BloodGlucoseLoggingEntries)
                    {
                        // Only a strictly later DateTime replaces the kept entry, so on a tie the
                        // entry seen first stays.
                        if (mostRecentBG == null)
                        {
                            mostRecentBG = bgLoggingEntry;
                        }
                        else if (mostRecentBG.DateTime.CompareTo(bgLoggingEntry.DateTime) < 0)
                        {
                            mostRecentBG = bgLoggingEntry;
                        }

                        fullAverage += bgLoggingEntry.Quantity;
                        totalQuantityCount++;

                        // With thresholds 70 and 180, readings 65, 70, 180 and 181 land in low, in
                        // range, in range and high.
                        if (bgLoggingEntry.Quantity < bgThresholdLow)
                        {
                            totalLowCount++;
                        }
                        else if (bgLoggingEntry.Quantity <= bgThresholdHigh)
                        {
                            totalInRange++;
                        }
                        else
                        {
                            totalHigh++;
                        }
                    }
                }
            }

            // Set average
            if (totalQuantityCount > 0)
            {
                // Divides the sum by the entry count and rounds to one decimal with banker's
                // rounding. 100.0 and 100.9 give 100.45, which rounds to 100.4 because the even
                // digit wins.
                decimal average = Math.Round((fullAverage.Value / totalQuantityCount), 1, MidpointRounding.ToEven);
                data.Average = new BDQuantity(average, fullAverage.TheUnit()).ConvertTo(userPreferredUnit);

                if (totalLowCount > 0)
                {
                    data.LowTotal = totalLowCount;
                    data.LowPercentage = CalculatePercent(totalLowCount, totalQuantityCount);
                }

                if (totalInRange > 0)
                {
                    data.InRangeTotal = totalInRange;
                    data.InRangePercentage = CalculatePercent(totalInRange, totalQuantityCount);
                }

                if (totalHigh > 0)
                {
                    data.HighTotal = totalHigh;
                    data.HighPercentage = CalculatePercent(totalHigh, totalQuantityCount);
                }
            }

            // Add the most recent to this data value
            if (mostRecentBG != null)
            {
                data.MostRecentDate = mostRecentBG.DateTime;
                data.MostRecentValue = mostRecentBG.Quantity.ConvertTo(userPreferredUnit);
            }

            return data;
        }

        /// <summary>
        /// Multiplies by 100 before dividing, so 2 of 3 gives 200/3 = 66.67, rounded to 66.7.
        /// Callers check that the denominator is positive first. The product is int math, which
        /// overflows past about 21 million entries.
        /// </summary>
        private static double CalculatePercent(int numerator, int denominator)
        {
            return Math.Round((double)(numerator * 100) / denominator, 1, MidpointRounding.ToEven);
        }
    }
}
