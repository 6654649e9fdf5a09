/*
 * Tallies activity and carb log entries from daily summaries into counts and a "today" value for
 * each kind. Each activity entry other than NONE adds one to NumberOfActiveDays, so two in one day
 * count twice. Each such entry also overwrites TodaysActivity, so the last one in input order
 * wins. Each carb entry other than NONE raises the high, medium or low counter. TodaysCarbs is set
 * only while exactly one carb entry has been seen so far.
 */
using System.Collections.Generic;
using LANBEREX.IDM.Mobile.Enums.Engagement;
using LANBEREX.IDM.Mobile.Model.Engagement;

namespace LANBEREX.IDM.Mobile.Model.DataVis
{
    public class DailyLoggingData
    {
        public LoggingEntryValue TodaysActivity { get; set; }

        public int NumberOfActiveDays { get; set; }

        public LoggingEntryValue TodaysCarbs { get; set; }

        public int LowCarbsCount { get; set; }
        public int MediumCarbsCount { get; set; }
        public int HighCarbsCount { get; set; }

        public LoggingEntryValue ActivityAverage { get; set; }

        public LoggingEntryValue CarbsAverage { get; set; }

        public static DailyLoggingData CalculateDailyLoggingAverages(IList<DailyLoggingSummary> loggingEntries)
        {
            DailyLoggingData loggingData = new DailyLoggingData();
            // A null list returns an instance with every count at zero and TodaysActivity and
            // TodaysCarbs at their defaults.
            if (loggingEntries != null)
            {
                int numActiveDays = 0;
                int numCarbIntake = 0;
                foreach (var dailyLogging in loggingEntries)
                {
                    if (dailyLogging.LoggingEntries != null)
                    {
                        foreach (var log in dailyLogging.LoggingEntries)
                        {
                            // Entries whose value is NONE are ignored for both types.
                            if (log.Type == LoggingEntryType.ACTIVITY_LEVEL && log.Value != LoggingEntryValue.NONE)
                            {
                                loggingData.TodaysActivity = log.Value;
                                numActiveDays++;
                            }
                            else if (log.Type == LoggingEntryType.CARBS_LEVEL && log.Value != LoggingEntryValue.NONE)
                            {
                                if (log.Value == LoggingEntryValue.HIGH)
                                {
                                    loggingData.HighCarbsCount += 1;
                                }
                                else if (log.Value == LoggingEntryValue.MEDIUM)
                                {
                                    loggingData.MediumCarbsCount += 1;
                                }
                                else if (log.Value == LoggingEntryValue.LOW)
                                {
                                    loggingData.LowCarbsCount += 1;
                                }

                                numCarbIntake++;
                            }
                        }
                    }

                    // Assigned after every summary, so the final value covers all of them.
                    loggingData.NumberOfActiveDays = numActiveDays;

                    // only get the 7 day counter and todays carbs to show the user what todays selection was.
                    if (numCarbIntake == 1)
                    {

                        // This check runs after each summary. TodaysCarbs is set once the running
                        // carb total is exactly one and kept when later summaries add more, so a
                        // first-day HIGH entry fixes HIGH. With one entry only one counter is
                        // non-zero, so the order of checks cannot pick the wrong level. If the
                        // first summary with carbs holds two carb entries, TodaysCarbs is never
                        // set.
                        if (loggingData.HighCarbsCount > 0)
                        {
                            loggingData.TodaysCarbs = LoggingEntryValue.HIGH;
                        }
                        else if (loggingData.MediumCarbsCount > 0)
                        {
                            loggingData.TodaysCarbs = LoggingEntryValue.MEDIUM;
                        }
                        else if (loggingData.LowCarbsCount > 0)
                        {
                            loggingData.TodaysCarbs = LoggingEntryValue.LOW;
                        }
                    }
                }
            }

            return loggingData;
        }
    }
}
