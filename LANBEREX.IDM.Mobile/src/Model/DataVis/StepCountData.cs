/*
 * Computes an average daily step total and a count of active days from daily summaries for a
 * chosen date range. A summary counts as active when its entries sum to at least the threshold.
 * The average divides all steps by the number of distinct entry dates, except for a daily range,
 * where the raw total is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Model.Engagement;

namespace LANBEREX.IDM.Mobile.Model.DataVis
{
    public class StepCountData
    {
        public int TotalStepsAvg { get; set; }
        public int ActiveDays { get; private set; }
        /// <summary>
        /// A per-summary total at or above this marks an active day, so 3000 plus 2500 in one
        /// summary reaches 5500 and counts.
        /// </summary>
        private static int ACTIVITY_THRESHOLD = 5000;

        public static StepCountData GetData(IList<DailyLoggingSummary> dailyLoggingSummaries,
            DateRange selectedDateRange)
        {
            StepCountData stepCountData = new StepCountData();
            int stepCounts = 0;
            int numActiveDays = 0;

            List<StepCountEntry> stepCountEntriesList = new List<StepCountEntry>();

            foreach (var loggingSummary in dailyLoggingSummaries)
            {
                int todaysStepCounts = 0;
                // Every summary's StepCountEntries must be non-null, since it is enumerated
                // without a check.
                foreach (var stepCountEntry in loggingSummary.StepCountEntries)
                {
                    stepCounts += stepCountEntry.StepCount;
                    todaysStepCounts += stepCountEntry.StepCount;
                    stepCountEntriesList.Add(stepCountEntry);
                }

                if (todaysStepCounts >= ACTIVITY_THRESHOLD)
                {
                    numActiveDays++;
                }
            }

            HashSet<DateTime> dates = new HashSet<DateTime>();
            if (stepCountEntriesList.Any())
            {

                foreach (var stepCountEntry in stepCountEntriesList)
                {
                    dates.Add(stepCountEntry.DateTime.Date);
                }

                if (selectedDateRange.SpecialDateRange == DateRange.DateRangeType.Daily)
                {
                    stepCountData.TotalStepsAvg = stepCounts;
                }
                else
                {
                    // Integer division truncates, so 10001 steps over 2 dates gives 5000. Dates
                    // come from entry timestamps, so summaries without entries do not lower the
                    // average.
                    stepCountData.TotalStepsAvg = stepCounts / dates.Count;
                }

            }

            stepCountData.ActiveDays = numActiveDays;
            return stepCountData;
        }
    }
}
