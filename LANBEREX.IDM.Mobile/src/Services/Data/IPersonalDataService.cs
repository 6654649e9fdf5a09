/*
 * Declares the user's personal logging data: blood-glucose entries, daily and ranged summaries in
 * a chosen display unit, user and progress statistics, blood-glucose and insulin limits, and the
 * dates when the terms of use and privacy texts were read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums.Engagement;
using LANBEREX.IDM.Mobile.Model.Engagement;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public interface IPersonalDataService
    {
        Task<bool> LogBloodGlucoseLevel(BDQuantity bloodGlucoseLevel, DateTimeOffset dateTime);
        /// <summary>
        /// This overload adds a FhirEventDevice source, which the overload above does not take.
        /// </summary>
        Task<bool> LogBloodGlucoseLevel(BDQuantity bloodGlucoseLevel, DateTimeOffset dateTime, FhirEventDevice source);
        /// <summary>
        /// Turns a raw decimal into a BDQuantity, in contrast to GetBoundedBloodGlucoseLevel below,
        /// which receives the unit explicitly.
        /// </summary>
        BDQuantity ToUserPreferredBG(decimal value);
        Task Log(params LoggingEntry[] entries);
        Task<IEnumerable<LoggingEntry>> GetTodaysEntries();
        Task<DailyLoggingSummary> GetTodaysFullSummary(UnitOfMeasure displayUnit);
        Task<DailyLoggingSummary> GetDaysFullSummary(DateTimeOffset dateTime, UnitOfMeasure displayUnit);
        /// <summary>
        /// Ranges take DateTime, while the single-day summaries take DateTimeOffset.
        /// </summary>
        Task<IList<DailyLoggingSummary>> GetFullSummaryRange(DateTime fromDT, DateTime toDT, UnitOfMeasure displayUnit);
        /// <summary>
        /// Same as above, with a FhirEventDevice source added.
        /// </summary>
        Task<IList<DailyLoggingSummary>> GetFullSummaryRange(DateTime fromDT, DateTime toDT, UnitOfMeasure displayUnit, FhirEventDevice source);
        Task UpdateUserStatEvents(DateTimeOffset? lastSleepTimestamp);
        Task<UserStats> GetUserStats();
        BDQuantity GetBoundedBloodGlucoseLevel(decimal bgLevel, UnitOfMeasure unit);
        UnitOfMeasure GetUserPreferredBGUnit();
        /// <summary>
        /// Both GetMaxBG/GetMinBG and GetMaxInsulin/GetMinInsulin expose limits, as BDQuantity for
        /// blood glucose and as double for insulin.
        /// </summary>
        BDQuantity GetMaxBG();
        BDQuantity GetMinBG();
        double GetMaxInsulin();
        double GetMinInsulin();
        /// <summary>
        /// Returns entries grouped by LoggingEntryType for the window from start to end.
        /// </summary>
        Task<Dictionary<LoggingEntryType, List<LoggingEntry>>> GetLogEntriesForTime(DateTimeOffset start, DateTimeOffset end);

        /// <summary>
        /// Each read-date method comes in two forms, with and without a version string. The privacy
        /// methods also name their date parameter tocReadDate.
        /// </summary>
        Task AddToCReadDate(string version, DateTimeOffset tocReadDate);
        Task AddToCReadDate(DateTimeOffset tocReadDate);
        Task AddPrivacyReadDate(string version, DateTimeOffset tocReadDate);
        Task AddPrivacyReadDate(DateTimeOffset tocReadDate);
        Task<bool> IsToCUpdateRequired();
        Task<bool> IsPrivacyUpdateRequired();

        Task<DateTimeOffset> GetLatestTocReadDate();

        Task<DateTimeOffset> GetLatestPrivacyReadDate();

        /// <summary>
        /// createIfNecessary defaults to true.
        /// </summary>
        Task<UserProgressStats> GetProgressStats(bool createIfNecessary = true);

        Task SaveProgressStats(UserProgressStats learnStats);

        Task SetLastActiveGoalId(string id);

        Task<string> GetLastActiveGoalId();
    }
}
