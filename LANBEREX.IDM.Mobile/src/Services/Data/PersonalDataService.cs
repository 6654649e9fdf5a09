using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums.Engagement;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Model.Logging;
using LANBEREX.IDM.Mobile.Queries.Engagement;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public class PersonalDataService : ServiceBase, IPersonalDataService
    {
        const string LegalDateFormat = "yyyy-MM-dd-HH";

        BDQuantity BGMax;
        BDQuantity BGMin;

        IAppPreferencesService _AppPrefs;
        /// <summary>
        /// Shortcut for IoCRegistry.Locate IAppPreferencesService
        /// </summary>
        IAppPreferencesService AppPrefs => _AppPrefs ?? (_AppPrefs = IoCRegistry.Locate<IAppPreferencesService>(true));

        IContentService _contentService;
        /// <summary>
        /// Shortcut for IoCRegistry.Locate IContentService
        /// </summary>
        IContentService ContentService => _contentService ?? (_contentService = IoCRegistry.Locate<IContentService>(true));

        IDocstoreManager _docstoreManager;
        /// <summary>
        /// Shortcut for IoCRegistry.Locate IDocstoreManager
        /// </summary>
        IDocstoreManager DocstoreManager => _docstoreManager ?? (_docstoreManager = IoCRegistry.Locate<IDocstoreManager>(true));


        /// <summary>
        /// Initialize with an error handler
        /// </summary>
        public PersonalDataService(IErrorHandler errorHandler) : base(errorHandler)
        {
        }

        /// <summary>
        /// Gets the entire days summary for a specific day
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public async Task<DailyLoggingSummary> GetDaysFullSummary(DateTimeOffset dateTime, UnitOfMeasure displayUnit)
        {
            IEnumerable<LoggingEntry> loggingEntries = Enumerable.Empty<LoggingEntry>();
            IEnumerable<BloodGlucoseLogEntry> bloodGlucoseLoggingEntries = Enumerable.Empty<BloodGlucoseLogEntry>();

            try
            {
                await Task.WhenAll(new List<Task>
                {
                    Task.Run(async () => loggingEntries = await GetLoggingEntries(dateTime)),
                    Task.Run(async () => bloodGlucoseLoggingEntries = await GetBloodGlucoseLogEntries(dateTime))
                });

            }
            catch (Exception ex)
            {
                var msg = $"Cannot get full summary for {dateTime}";
                LogError(msg, ex);
                throw new InvalidOperationException(msg, ex);
            }

            return new DailyLoggingSummary
            {
                DateTime = dateTime.DateTime,
                LoggingEntries = loggingEntries,
                BloodGlucoseLoggingEntries = bloodGlucoseLoggingEntries
            };
        }

        /// <summary>
        /// Gets today's logging entries.
        /// </summary>
        public async Task<IEnumerable<LoggingEntry>> GetTodaysEntries() => await GetLoggingEntries(TimeProvider.CurrentDateTime.DateTime);

        /// <summary>
        /// Gets a dictionary that represents all entries for all loggable data types for the specified time.   Time is actually a range that spans the entire day through midnight.
        /// </summary>
        /// <param name="start">When to start</param>
        /// <param name="end">When to end</param>
        /// <returns>a dictionary of logginentries for the specified time frame</returns>
        public async Task<Dictionary<LoggingEntryType, List<LoggingEntry>>> GetLogEntriesForTime(DateTimeOffset start, DateTimeOffset end)
        {
            var moods = await Repo.GetEventsAsync<MoodEvent>(start, end);
            var carbs = await Repo.GetEventsAsync<CarbIntakeEvent>(start, end);
            var exercises = await Repo.GetEventsAsync<ExerciseEvent>(start, end);
            Dictionary<LoggingEntryType, List<LoggingEntry>> ret = new Dictionary<LoggingEntryType, List<LoggingEntry>>();
            var diff = end.Subtract(start);
            // This runs diff.Days + 1 times, so both the start day and the end day are included.
            // For example, a span of 2 days 3 hours gives three iterations. Each day yields at
            // most one entry per type, taken from the first matching event.
            for (int j = 0; j <= diff.Days; j++)
            {
                // Moods
                var moodEvent = GetFirstMatching(moods, start.AddDays(j));

                if (moodEvent != null)
                {
                    LoggingEntryValue value = LoggingEntryValue.NONE;
                    switch (moodEvent.Sadness)
                    {
                        case MoodEvent.SadnessLevel.MostHappy:
                        case MoodEvent.SadnessLevel.Happy:
                            value = LoggingEntryValue.HIGH;
                            break;
                        case MoodEvent.SadnessLevel.Neutral:
                            value = LoggingEntryValue.MEDIUM;
                            break;
                        case MoodEvent.SadnessLevel.Sad:
                        case MoodEvent.SadnessLevel.MostSad:
                            value = LoggingEntryValue.LOW;
                            break;

                    }
                    if (!ret.ContainsKey(LoggingEntryType.MOOD)) ret.Add(LoggingEntryType.MOOD, new List<LoggingEntry>());
                    ret[LoggingEntryType.MOOD].Add(new LoggingEntry()
                    {
                        Type = LoggingEntryType.MOOD,
                        Value = value,
                        ReadingTime = moodEvent.TimeStamp.Value.DateTime
                    });
                }

                // Carbs / Meal
                var carb = GetFirstMatching(carbs, start.AddDays(j));
                if (carb != null)
                {
                    var value = LoggingEntryValue.NONE;
                    switch (carb.GetValue())
                    {
                        case CarbIntakeEvent.CarbIntakeLevel.High:
                            value = LoggingEntryValue.HIGH;
                            break;
                        case CarbIntakeEvent.CarbIntakeLevel.Medium:
                            value = LoggingEntryValue.MEDIUM;
                            break;
                        case CarbIntakeEvent.CarbIntakeLevel.Low:
                            value = LoggingEntryValue.LOW;
                            break;
                    }
                    if (!ret.ContainsKey(LoggingEntryType.CARBS_LEVEL)) ret.Add(LoggingEntryType.CARBS_LEVEL, new List<LoggingEntry>());
                    ret[LoggingEntryType.CARBS_LEVEL].Add(new LoggingEntry()
                    {
                        Type = LoggingEntryType.CARBS_LEVEL,
                        Value = value,
                        ReadingTime = carb.TimeStamp.Value.DateTime
                    });
                }

                // Activity Level / Exercise
                var exercise = GetFirstMatching(exercises, start.AddDays(j));
                if (exercise != null)
                {
                    var value = LoggingEntryValue.NONE;
                    switch (exercise.GetValue())
                    {
                        case ExerciseEvent.ExerciseLevel.VeryHigh:
                        case ExerciseEvent.ExerciseLevel.High:
                            value = LoggingEntryValue.HIGH;
                            break;
                        case ExerciseEvent.ExerciseLevel.Medium:
                            value = LoggingEntryValue.MEDIUM;
                            break;
                        case ExerciseEvent.ExerciseLevel.Low:
                        case ExerciseEvent.ExerciseLevel.VeryLow:
                        case ExerciseEvent.ExerciseLevel.None:
                            value = LoggingEntryValue.LOW;
                            break;
                    }
                    if (!ret.ContainsKey(LoggingEntryType.ACTIVITY_LEVEL)) ret.Add(LoggingEntryType.ACTIVITY_LEVEL, new List<LoggingEntry>());
                    ret[LoggingEntryType.ACTIVITY_LEVEL].Add(new LoggingEntry()
                    {
                        Type = LoggingEntryType.ACTIVITY_LEVEL,
                        Value = value,
                        ReadingTime = exercise.TimeStamp.Value.DateTime
                    });
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets today's full summary.
        /// </summary>
        public Task<DailyLoggingSummary> GetTodaysFullSummary(UnitOfMeasure displayUnit)
            => GetDaysFullSummary(TimeProvider.CurrentDateTime.DateTime, displayUnit);

        /// <summary>
        /// Log one or more logging entries.
        /// </summary>
        public async Task Log(params LoggingEntry[] entries)
        {
            IdmUser user;
            try
            {
                user = await UserProfileService.GetUserDoc();
            }
            catch (Exception ex)
            {
                var msg = $"Unable to log {entries.Length} entries";
                LogError(msg, ex);
                throw new InvalidOperationException(msg, ex);
            }
            // The null check comes after entries.Length has already been read in the catch message
            // above. The user document is also fetched before entries is tested.
            if (entries == null)
            {
                return;
            }
            var tasks = new List<Task>();
            foreach (var entry in entries)
            {
                // Each type keeps one event per user per day: the id is built from the date with
                // its time trimmed. A second entry of the same type on the same day overwrites the
                // first.
                var date = DsUtilities.TrimTime(entry.ReadingTime);
                switch (entry.Type)
                {
                    case LoggingEntryType.MOOD:
                        tasks.Add(LogMood(user, entry, date));
                        break;
                    case LoggingEntryType.ACTIVITY_LEVEL:
                        tasks.Add(LogExercise(user, entry, date));
                        break;
                    case LoggingEntryType.CARBS_LEVEL:
                        tasks.Add(LogCarbs(user, entry, date));
                        break;
                }
            }
            // Different types are saved in parallel. Two entries of the same type and day in one
            // call both load and save the same id at once.
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Logs the exercise.
        /// </summary>
        /// <returns>The exercise.</returns>
        /// <param name="entry">The logging entry.</param>
        async Task<bool> LogExercise(IdmUser user, LoggingEntry entry, DateTimeOffset date)
        {
            // An unmatched value such as NONE leaves the enum default in place, not a dedicated
            // none level.
            ExerciseEvent.ExerciseLevel level = default(ExerciseEvent.ExerciseLevel);
            switch (entry.Value)
            {
                case LoggingEntryValue.HIGH:
                    level = ExerciseEvent.ExerciseLevel.VeryHigh;
                    break;
                case LoggingEntryValue.MEDIUM:
                    // MEDIUM is stored as Medium, which the read mapping turns back into
                    // MEDIUM. LOW is stored as Low, which reads back as LOW.
                    level = ExerciseEvent.ExerciseLevel.Medium;
                    break;
                case LoggingEntryValue.LOW:
                    level = ExerciseEvent.ExerciseLevel.Low;
                    break;
            }
            var exercise = await Repo.GetAsync<ExerciseEvent>(ExerciseEvent.CreateId(user.Id, date));
            if (exercise == null) exercise = new ExerciseEvent(user, date);
            exercise.LogType = ExerciseEvent.ExerciseLogType.Day;
            exercise.TimeStamp = entry.ReadingTime;
            exercise.SetValue(level);
            bool saved = await Repo.SaveAsync(exercise);

            return saved;
        }
        /// <summary>
        /// Logs the carbs.
        /// </summary>
        /// <returns><c>true</c>, if carbs was saved, <c>false</c> otherwise.</returns>
        /// <param name="entry">The logging entry.</param>
        async Task<bool> LogCarbs(IdmUser user, LoggingEntry entry, DateTimeOffset date)
        {
            CarbIntakeEvent.CarbIntakeLevel level = CarbIntakeEvent.CarbIntakeLevel.None;
            switch (entry.Value)
            {
                case LoggingEntryValue.HIGH:
                    level = CarbIntakeEvent.CarbIntakeLevel.High;
                    break;
                case LoggingEntryValue.MEDIUM:
                    level = CarbIntakeEvent.CarbIntakeLevel.Medium;
                    break;
                case LoggingEntryValue.LOW:
                    level = CarbIntakeEvent.CarbIntakeLevel.Low;
                    break;
            }
            var carbs = await Repo.GetAsync<CarbIntakeEvent>(CarbIntakeEvent.CreateId(user.Id, date));
            if (carbs == null) carbs = new CarbIntakeEvent(user, date);
            carbs.LogType = CarbIntakeEvent.IntakeLogType.DailyLog;
            carbs.TimeStamp = entry.ReadingTime;
            carbs.SetValue(level);
            bool worked = await Repo.SaveAsync(carbs);

            return worked;
        }
        /// <summary>
        /// Logs the mood.
        /// </summary>
        /// <returns><c>true</c>, if mood was saved, <c>false</c> otherwise.</returns>
        /// <param name="entry">The logging entry.</param>
        async Task<bool> LogMood(IdmUser user, LoggingEntry entry, DateTimeOffset date)
        {
            // NONE or any other unmatched value leaves Sadness null, which clears a mood stored
            // earlier for that day.
            MoodEvent.SadnessLevel? level = null;
            switch (entry.Value)
            {
                case LoggingEntryValue.HIGH:
                    // Logging HIGH saves Happy, and reading back maps both MostHappy and Happy to HIGH, so
                    // the round trip is stable. The same holds for LOW, which saves Sad while
                    // reading maps Sad and MostSad to LOW.
                    level = MoodEvent.SadnessLevel.Happy;
                    break;
                case LoggingEntryValue.MEDIUM:
                    level = MoodEvent.SadnessLevel.Neutral;
                    break;
                case LoggingEntryValue.LOW:
                    level = MoodEvent.SadnessLevel.Sad;
                    break;
            }
            var existing = await Repo.GetAsync<MoodEvent>(MoodEvent.CreateId(user, date));
            if (existing == null)
            {
                existing = new MoodEvent(user, date);
            }
            existing.Sadness = level;
            existing.TimeStamp = entry.ReadingTime;
            bool saved = await Repo.SaveAsync(existing);

            return saved;
        }

        /// <summary>
        /// Logs the blood glucose level.
        /// </summary>
        public async Task<bool> LogBloodGlucoseLevel(BDQuantity bloodGlucoseLevel, DateTimeOffset timestamp)
        {
            var device = await IdmDeviceService.GetMyPhone();

            return await LogBloodGlucoseLevel(bloodGlucoseLevel, timestamp, device);
        }

        /// <summary>
        /// Log a blood glucose level with an explicit source.
        /// </summary>
        /// <param name="bloodGlucoseLevel">The specified blood glucose level</param>
        /// <param name="timestamp">When the BG was taken</param>
        /// <param name="source">The device to log under, usually is a Glucose Monitor</param>
        /// <returns></returns>
        public Task<bool> LogBloodGlucoseLevel(BDQuantity bloodGlucoseLevel, DateTimeOffset timestamp, FhirEventDevice source)
        {
            var bloodGlucoseLogEntry = new BloodGlucoseLogEntry()
            {
                Quantity = bloodGlucoseLevel,
                DateTime = timestamp
            };
            return BGEventDataService.LogAsync(bloodGlucoseLogEntry, timestamp, source);
        }

        /// <summary>
        /// Gets the max BG.
        /// </summary>
        public BDQuantity GetMaxBG()
        {
            if (BGMax == null)
            {
                var range = ConfigBuilder.GetAppConfiguration().GetJson<LogDataInputRange>("blood-glucose-input-range");
                if (range?.Max != null)
                {
                    // The configured limits are taken as mg/dL and cached in that unit. Each call
                    // converts the cached value to the user's current preferred unit.
                    BGMax = new BDQuantity((decimal)range.Max, UnitOfMeasure.MilligramsPerDeciliter);
                }
            }
            // The result is null when the configuration has no max.
            return BGMax?.ConvertTo(AppPrefs.GetPreferredBgUnit());
        }

        /// <summary>
        /// Gets the minimum BG.
        /// </summary>
        public BDQuantity GetMinBG()
        {
            if (BGMin == null)
            {
                var range = ConfigBuilder.GetAppConfiguration().GetJson<LogDataInputRange>("blood-glucose-input-range");
                if (range?.Min != null)
                {
                    BGMin = new BDQuantity((decimal)range.Min, UnitOfMeasure.MilligramsPerDeciliter);
                }
            }
            return BGMin?.ConvertTo(AppPrefs.GetPreferredBgUnit());
        }

        /// <summary>
        /// Gets the max insulin.
        /// </summary>
        public double GetMaxInsulin()
        {
            var range = ConfigBuilder.GetAppConfiguration().GetJson<LogDataInputRange>("insulin-input-range");
            // This throws if the insulin range is missing or Max is unset. The range is read from
            // configuration on every call and not cached.
            return range.Max;
        }

        /// <summary>
        /// Gets the minimum insulin.
        /// </summary>
        public double GetMinInsulin()
        {
            var range = ConfigBuilder.GetAppConfiguration().GetJson<LogDataInputRange>("insulin-input-range");
            return range.Min;
        }

        /// <summary>
        /// Gets the users preferred bg unit.
        /// </summary>
        public UnitOfMeasure GetUserPreferredBGUnit()
        {
            return AppPrefs.GetPreferredBgUnit();
        }

        /// <summary>
        /// Gets the bounded blood glucose level.
        /// </summary>
        public BDQuantity GetBoundedBloodGlucoseLevel(decimal bgLevel, UnitOfMeasure uom)
        {
            var result = new BDQuantity(bgLevel, uom);

            // GetMaxBG and GetMinBG return values converted to the preferred unit and assign them
            // back to the fields. The cached limits can then be in that unit rather than mg/dL.
            if (BGMax == null || BGMin == null)
            {
                BGMax = GetMaxBG();
                BGMin = GetMinBG();
            }

            // When a limit is still null after loading, these comparisons depend on the operator
            // overloads in BDQuantity.
            if (result > BGMax)
            {
                result = BGMax.ConvertTo(uom);
            }

            // The min check comes after the max check. If the range is inverted, the value ends up
            // clamped to the minimum.
            if (result < BGMin)
            {
                result = BGMin.ConvertTo(uom);
            }

            return result;
        }

        /// <summary>
        /// A convenience method to get a BG value from a double in the user pref BG value.
        /// </summary>
        public BDQuantity ToUserPreferredBG(decimal value) => new BDQuantity(value, AppPrefs.GetPreferredBgUnit());

        /// <summary>
        /// Updates the UserStats event with LaunchCount and LastLaunchTimestamp.
        /// </summary>
        /// <param name="lastSleepTimestamp">Sleep timestamp.</param>
        public async Task UpdateUserStatEvents(DateTimeOffset? lastSleepTimestamp)
        {
            // This lock serialises the read-modify-save of UserStats with the legal-date and goal
            // methods that take the same lock.
            await Lock();
            try
            {
                var stats = await GetUserStats();
                if (stats != null)
                {
                    //This is for legacy users who didn't have ToC and Privacy policies to be recorded when they login,
                    //so we're recording it now to make sure they are up-to-date
                    stats = await UpdateLegalDatesForExistingUser(stats);

                    if (stats != null)
                    {
                        //Check if this launch is within 15 min of the last launch, i.e. user scrolled the app behind the app selector sheet; if so, it is not counted
                        if (lastSleepTimestamp.HasValue)
                        {
                            var now = DateTimeOffset.Now;
                            // The launch is not counted unless more than 15 minutes have passed
                            // since the last sleep. For example, sleep at 10:00 and resume at
                            // 10:14 returns here, while resume at 10:16 goes on to count. Because
                            // this returns inside the try, the finally block still releases the
                            // lock.
                            if (!(lastSleepTimestamp?.AddMinutes(15) < now))
                            {
                                return;
                            }
                        }

                        if (stats.LaunchCount != null)
                        {
                            // A missing count starts at 1, so the first counted launch is recorded
                            // as 1.
                            stats.LaunchCount += 1;
                        }
                        else
                        {
                            stats.LaunchCount = 1;
                        }

                        // The last launch is stored in UTC, while the 15-minute check above uses
                        // local time.
                        stats.LastLaunchTimestamp = DateTimeOffset.UtcNow;
                        await Repo.SaveAsync(stats);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("Error incrementing launch count", ex);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Update ToC and Privacy on user stats for existing users
        /// </summary>
        /// <returns></returns>
        private async Task<UserStats> UpdateLegalDatesForExistingUser(UserStats userStats)
        {
            try
            {
                var user = await UserProfileService?.GetUserDoc();

                // The login date is looked up even when there is no user id, and the result is
                // then used only inside the id check below.
                var lastLoginDateTime = GetLastLoginDateTime(user?.CreatedOn);

                if (user?.Id != null)
                {
                    //Check for Privacy
                    if (userStats.PrivacyReadDates == null && user.OnboardingCompletedOn != null)
                    {
                        var returnedDoc = await ContentService.GetPrivacyDocument();
                        // With no document date, the version key falls back to the current hour in
                        // LegalDateFormat. For example, 14:xx on 5 March 2024 becomes
                        // "2024-03-05-14".
                        string privacyVersion = DateTimeOffset.Now.ToString(LegalDateFormat);
                        if (returnedDoc?.LastUpdated != null)
                        {
                            privacyVersion = returnedDoc.LastUpdated.Value.ToString(LegalDateFormat);
                        }
                        var privacyReadDate = GetReadDate(returnedDoc, lastLoginDateTime, user);
                        // The updated stats come back from a fresh read. The following ToC check
                        // then works on that copy, and null is returned if the user stats could
                        // not be read.
                        userStats = await UpdatePrivaycReadDate(privacyVersion, privacyReadDate, userStats);
                    }

                    //Check for Terms & Conditions
                    if (userStats.TocReadDates == null && user.OnboardingCompletedOn != null)
                    {
                        //User stats doesn't have ToC, record it against the current T&C doc
                        var returnedDoc = await ContentService.GetTermsAndConditionsDocument();
                        string tocVersion = DateTimeOffset.Now.ToString(LegalDateFormat);
                        if (returnedDoc?.LastUpdated != null)
                        {
                            tocVersion = returnedDoc.LastUpdated.Value.ToString(LegalDateFormat);
                        }
                        var tocReadDate = GetReadDate(returnedDoc, lastLoginDateTime, user);
                        userStats = await UpdateTocReadDate(tocVersion, tocReadDate, userStats);
                    }
                }
                return userStats;
            }
            catch (Exception ex)
            {
                LogError("Error updating legal doc for existing user", ex);
            }
            // Returned only after an exception. The caller treats null as a reason to skip
            // counting the launch.
            return null;
        }

        /// <summary>
        /// Gets the read date.
        /// </summary>
        private DateTimeOffset GetReadDate(LANBEREX.Docstore.Content.LegalDoc returnedDoc, DateTimeOffset lastLoginDateTime, IdmUser user)
        {
            //Write the user's last read date as when they created their account
            var returnedDateTime = user?.CreatedOn ?? DateTimeOffset.Now;

            //If there's a more up-to-date Privacy doc and the last date user signed in
            //is after the user creation date, use that,
            //otherwise just use the user creation date
            if (returnedDoc?.LastUpdated < lastLoginDateTime)
            {
                if (lastLoginDateTime > returnedDateTime)
                {
                    returnedDateTime = lastLoginDateTime;
                }
            }

            return returnedDateTime;
        }
        /// <summary>
        /// Returns last login datetime, or most recent activity datetime, or now.
        /// </summary>
        /// <param name="userCreationDate">User's creation date if all else fails.</param>
        /// <returns>User's last login date or one of the above (fallback order)</returns>
        private DateTimeOffset GetLastLoginDateTime(DateTimeOffset? userCreationDate)
        {
            // All documents of this type are loaded in order to find a login event.
            var amplitudeEvents = Repo.GetAllDocumentsOfType<AmplitudeEventLogEntry>(int.MaxValue);
            if (amplitudeEvents != null && amplitudeEvents.Any(x => x.EventType.Equals("Auth - Login With Email Domain")))
            {
                //Get last login date
                var amplitudeLoginEvent = amplitudeEvents
                    .Where(x => x.EventType.Equals("Auth - Login With Email Domain"))
                    .FirstOrDefault();
                // The fallbacks run in order: the event's ModifiedOn, then the account creation
                // date, then now.
                return amplitudeLoginEvent.ModifiedOn ?? userCreationDate ?? DateTimeOffset.Now;
            }

            return userCreationDate ?? DateTimeOffset.Now;
        }

        /// <summary>
        /// Gets the UserStats doc for current user
        /// </summary>
        public async Task<UserStats> GetUserStats()
        {
            // The null-conditional operator does not protect the await: if UserProfileService were
            // null, awaiting the null task would throw. A missing user document gives null stats.
            var user = await UserProfileService?.GetUserDoc();
            if (user == null)
            {
                return null;
            }
            var id = UserStats.CreateId(user);
            var stats = await Repo.GetAsync<UserStats>(id);

            return stats;
        }

        /// <summary>
        /// Gets the full summary range.
        /// returns a list of daily summary objects
        /// </summary>
        /// <returns>The full summary range.</returns>
        public async Task<IList<DailyLoggingSummary>> GetFullSummaryRange(DateTime fromDT, DateTime toDT, UnitOfMeasure displayUnit)
        {
            return await GetFullSummaryRange(fromDT, toDT, displayUnit, null);
        }

        /// <summary>
        /// Gets the full summary range with an optional explicit source to limit the range (e.g. G5 source for G5 blood glucose logs)
        /// returns a list of daily summary objects
        /// </summary>
        /// <param name="fromDT">How old the entries can be</param>
        /// <param name="toDT">How new the entries can be</param>
        /// <param name="displayUnit">The desired unit of the blood glucose log entries (including insulin, meal etc.) </param>
        /// <param name="source">Optional LANBEREX.Docstore.Models.FhirEventDevice to limit BG logs to e.g. G5 or carelink</param>
        public async Task<IList<DailyLoggingSummary>> GetFullSummaryRange(DateTime fromDT, DateTime toDT, UnitOfMeasure displayUnit, FhirEventDevice source)
        {
            var summaries = new List<DailyLoggingSummary>();

            //Ensure the to date is the last second of the day, otherwise
            //the time range will become smaller until the first AM and chop off
            //the meaningful data from the afternoon and evening.
            toDT = toDT.Date.AddDays(1).AddSeconds(-1);

            IEnumerable<BloodGlucoseLogEntry> bloodGlucoseLogs = new List<BloodGlucoseLogEntry>();
            IEnumerable<StepCountEntry> stepCountEntryLogs = new List<StepCountEntry>();
            await Task.WhenAll(new List<Task>
            {
                Task.Run(async () => bloodGlucoseLogs = await GetBloodGlucoseLogEntries(fromDT, toDT, source)),
                Task.Run(async () => stepCountEntryLogs = await GetStepsCountEntries(fromDT, toDT))
            }).ConfigureAwait(false);

            var allDates = new List<DateTime>();
            // Days that have BG logs come first. Days with only step counts are added after them,
            // and Except stops a day from appearing twice.
            allDates.AddRange(bloodGlucoseLogs.Select(bg => bg.DateTime.Date).ToList().Distinct()); //All the days that there are BG logs
            allDates.AddRange(stepCountEntryLogs.Select(s => s.DateTime.Date).ToList().Distinct().Except(allDates)); //All the days that there are step-count logs, but exclude days that had logs with BG

            foreach (DateTime date in allDates)
            {
                // These Where queries are deferred and run again over the full lists each time
                // they are enumerated.
                var summary = new DailyLoggingSummary
                {
                    BloodGlucoseLoggingEntries = bloodGlucoseLogs.Where(bg => bg.DateTime.Date.Equals(date)),
                    StepCountEntries = stepCountEntryLogs.Where(log => log.DateTime.Date.Equals(date)),
                    DateTime = date
                };

                //Get times of all logs
                summary.DatesOfEntries = bloodGlucoseLogs.Where(bg => bg.DateTime.Date.Equals(date)).Select(bg => bg.DateTime); //BG log times
                // The step-count times are appended to the BG times assigned just above.
                summary.DatesOfEntries = summary.DatesOfEntries.Concat(stepCountEntryLogs.Where(bg => bg.DateTime.Date.Equals(date)).Select(steps => steps.DateTime)); //step-count log times

                summaries.Add(summary);
            }

            // allDates was built in order of data source rather than by date, so the summaries are
            // sorted here before they are returned.
            return summaries.OrderBy(summary => summary.DateTime).ToArray();
        }

        /// <summary>
        /// Gets the first matching objects for each type of logging entry for the specified day.
        /// </summary>
        /// <param name="events"></param>
        /// <param name="day"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T GetFirstMatching<T>(IEnumerable<T> events, DateTimeOffset day) where T : DocBaseModel, IEvent, new()
        {
            if (events == null)
            {
                return default(T);
            }
            var loggableEventsArray = events.Where(e =>
            {
                if (!e.TimeStamp.HasValue)
                {
                    return false;
                }
                var ts = e.TimeStamp.Value;
                // Days are matched by comparing calendar fields of the event timestamp in its own
                // offset, not by instant. An event can therefore fall on a different day from the
                // one a UTC comparison would give.
                return ts.Year == day.Year && ts.Month == day.Month && ts.Day == day.Day;
            });

            return loggableEventsArray?.FirstOrDefault();
        }

        /// <summary>
        /// StartAndEndOfDay returns a tuple of start minutes of day as first entry and end minutes of the day as second entry
        /// 
        /// This is basically so that queries are set for the entire day
        /// </summary>
        /// <returns>The and end of day.</returns>
        /// <param name="day">Day.</param>
        Tuple<DateTimeOffset, DateTimeOffset> StartAndEndOfDay(DateTimeOffset day)
        {

            // If the culture has no calendar this stays null, and the next AddDays call throws.
            var calendar = Localize.GetCurrentCultureInfo()?.Calendar;
            // The start keeps the offset of the incoming day.
            var start = new DateTimeOffset(day.Year, day.Month, day.Day, 0, 0, 0, day.Offset); //1/3/2018 12:00:00 am -08:00
            var end = calendar.AddDays(start.DateTime, 1);
            // The end is built from a DateTime with an unspecified kind, so it takes the device's
            // local offset, which can differ from the offset of the start.
            var endDateTimeOffset = new DateTimeOffset(end); //1/4/2018 12:00:00 am                

            return new Tuple<DateTimeOffset, DateTimeOffset>(start, endDateTimeOffset);
        }

        /// <summary>
        /// Gets the logging entries at the specified day as these are db values converted to simple object that has
        /// value (high, medium,low,none)  date/time.
        /// 
        /// The logical entry has a type CARBS, MOOD, EXERCISE
        /// </summary>
        /// <returns>The logging entries.</returns>
        /// <param name="day">Day.</param>
        async Task<IEnumerable<LoggingEntry>> GetLoggingEntries(DateTimeOffset day)
        {
            var startEnd = StartAndEndOfDay(day);

            var start = startEnd.Item1;
            var end = startEnd.Item2;

            IEnumerable<MoodEvent> moods = null;
            IEnumerable<CarbIntakeEvent> carbs = null;
            IEnumerable<ExerciseEvent> exercises = null;

            await Task.WhenAll(new List<Task>
            {
                Task.Run(async () => moods = await Repo.GetEventsAsync<MoodEvent>(start, end)),
                Task.Run(async () => carbs = await Repo.GetEventsAsync<CarbIntakeEvent>(start, end)),
                Task.Run(async () => exercises = await Repo.GetEventsAsync<ExerciseEvent>(start, end))
            });

            var results = new List<LoggingEntry>();

            // Moods
            var moodEvent = GetFirstMatching(moods, day);
            if (moodEvent != null)
            {
                var value = LoggingEntryValue.NONE;
                switch (moodEvent.Sadness)
                {
                    case MoodEvent.SadnessLevel.MostHappy:
                    case MoodEvent.SadnessLevel.Happy:
                        value = LoggingEntryValue.HIGH;
                        break;
                    case MoodEvent.SadnessLevel.Neutral:
                        value = LoggingEntryValue.MEDIUM;
                        break;
                    case MoodEvent.SadnessLevel.Sad:
                    case MoodEvent.SadnessLevel.MostSad:
                        value = LoggingEntryValue.LOW;
                        break;
                }

                results.Add(new LoggingEntry
                {
                    Type = LoggingEntryType.MOOD,
                    Value = value,
                    ReadingTime = moodEvent.TimeStamp.Value.DateTime
                });
            }
            else
            {
                // When a type has no event that day, a NONE placeholder stamped with the current
                // time is added. The list therefore always holds exactly three entries: mood,
                // carbs and activity.
                results.Add(new LoggingEntry
                {
                    Type = LoggingEntryType.MOOD,
                    Value = LoggingEntryValue.NONE,
                    ReadingTime = DateTime.Now
                });
            }

            // Carbs / Meal
            var carb = GetFirstMatching(carbs, day);
            if (carb != null)
            {
                var value = LoggingEntryValue.NONE;
                switch (carb.GetValue())
                {
                    case CarbIntakeEvent.CarbIntakeLevel.High:
                        value = LoggingEntryValue.HIGH;
                        break;
                    case CarbIntakeEvent.CarbIntakeLevel.Medium:
                        value = LoggingEntryValue.MEDIUM;
                        break;
                    case CarbIntakeEvent.CarbIntakeLevel.Low:
                        value = LoggingEntryValue.LOW;
                        break;
                }

                results.Add(new LoggingEntry
                {
                    Type = LoggingEntryType.CARBS_LEVEL,
                    Value = value,
                    ReadingTime = carb.TimeStamp.Value.DateTime
                });
            }
            else
            {
                results.Add(new LoggingEntry
                {
                    Type = LoggingEntryType.CARBS_LEVEL,
                    Value = LoggingEntryValue.NONE,
                    ReadingTime = DateTime.Now
                });
            }

            // Activity Level / Exercise
            var exercise = GetFirstMatching(exercises, day);
            if (exercise != null)
            {
                var value = LoggingEntryValue.NONE;
                switch (exercise.GetValue())
                {
                    case ExerciseEvent.ExerciseLevel.VeryHigh:
                    case ExerciseEvent.ExerciseLevel.High:
                        value = LoggingEntryValue.HIGH;
                        break;
                    case ExerciseEvent.ExerciseLevel.Medium:
                        value = LoggingEntryValue.MEDIUM;
                        break;
                    case ExerciseEvent.ExerciseLevel.Low:
                    case ExerciseEvent.ExerciseLevel.VeryLow:
                    case ExerciseEvent.ExerciseLevel.None:
                        value = LoggingEntryValue.LOW;
                        break;
                }

                results.Add(new LoggingEntry
                {
                    Type = LoggingEntryType.ACTIVITY_LEVEL,
                    Value = value,
                    ReadingTime = exercise.TimeStamp.Value.DateTime
                });
            }
            else
            {
                results.Add(new LoggingEntry
                {
                    Type = LoggingEntryType.ACTIVITY_LEVEL,
                    Value = LoggingEntryValue.NONE,
                    ReadingTime = DateTime.Now
                });
            }

            return results;
        }

        /// <summary>
        /// Gets all the bg log entries for say today.
        /// </summary>
        /// <returns>The blood glucose log entries.</returns>
        /// <param name="dateTime">Date time.</param>
        Task<IEnumerable<BloodGlucoseLogEntry>> GetBloodGlucoseLogEntries(DateTimeOffset dateTime)
        {
            var startEnd = StartAndEndOfDay(dateTime);

            var start = startEnd.Item1;
            var end = startEnd.Item2;
            return BGEventDataService.GetAsync(start, end, null);
        }

        /// <summary>
        /// Gets bg log entries for a start and end date.
        /// </summary>
        /// <returns>The blood glucose log entries.</returns>
        /// <param name="startTime">Start date time.</param>
        /// <param name="endTime">End date time.</param>
        Task<IEnumerable<BloodGlucoseLogEntry>> GetBloodGlucoseLogEntries(DateTimeOffset startTime, DateTimeOffset endTime, FhirEventDevice source = null)
        {
            return BGEventDataService.GetAsync(startTime, endTime, source);
        }

        /// <summary>
        /// Gets the logging entries for every day in a range.
        /// </summary>
        /// <returns>The logging entries.</returns>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        async Task<IEnumerable<LoggingEntry>> GetLoggingEntries(DateTimeOffset startTime, DateTimeOffset endTime)
        {
            var results = new List<LoggingEntry>();
            DateTime start = startTime.Date;
            // Dates are compared by calendar date only, so the days of both the start and the end
            // are included. Each day produces three entries.
            while (start.Date <= endTime.Date)
            {
                results.AddRange(await GetLoggingEntries(start));
                start = start.AddDays(1);
            }
            return results;
        }

        /// <summary>
        /// Gets the latest Terms & Conditions Read Date, using Default if none found
        /// </summary>
        /// <returns></returns>
        public async Task<DateTimeOffset> GetLatestTocReadDate()
        {
            // The lock is taken before the try, and the finally block releases it.
            await Lock();

            var returnedDateTime = DateTimeOffset.Now;
            try
            {
                var user = await UserProfileService?.GetUserDoc();

                // The default chain is the account creation date, then now. A read error returns now,
                // so no update is reported as required.
                returnedDateTime = user?.CreatedOn ?? DateTimeOffset.Now;
                var stats = await GetUserStats();
                if (stats != null && stats.TocReadDates != null && stats.TocReadDates.Count > 0)
                {
                    // The latest read date across all stored versions is used, not the date for
                    // the current version.
                    returnedDateTime = stats.TocReadDates.Values.Max();
                }
                else if (stats == null && DocstoreManager.IsLoggedIn())
                {
                    LogError("UserStats is null", null);
                }
            }
            catch (Exception ex)
            {
                LogError("Error getting latest ToC date", ex);
                returnedDateTime = DateTimeOffset.Now;
            }
            finally
            {
                ReleaseLock();
            }
            return returnedDateTime;
        }

        /// <summary>
        /// Queries CMS for any updates to ToC doc and compares with ToC datetime in UserStats doc
        /// </summary>
        /// <returns>Indication of whether ToC update is required</returns>
        public async Task<bool> IsToCUpdateRequired()
        {
            var retryCount = 0;
            // This reads the user's date before the document is fetched. The comparison is done by
            // DetermineDateStatus.
            var tocReadDate = await GetLatestTocReadDate()
                .ConfigureAwait(false);

            var returnedDoc = await ContentService.GetTermsAndConditionsDocument();
            // Makes at most one extra attempt when the first fetch returns null, so there are two
            // fetches in total.
            while (returnedDoc == null && retryCount < 1)
            {
                returnedDoc = await ContentService.GetTermsAndConditionsDocument();
                retryCount++;
            }

            return DetermineDateStatus(tocReadDate, returnedDoc);
        }

        /// <summary>
        /// Queries CMS for any updates to Privacy doc and compares with Privacy datetime in UserStats doc
        /// </summary>
        /// <returns>Indication of whether Privacy update is required</returns>
        public async Task<bool> IsPrivacyUpdateRequired()
        {
            var retryCount = 0;
            var privacyReadDate = await GetLatestPrivacyReadDate()
                .ConfigureAwait(false);

            var returnedDoc = await ContentService.GetPrivacyDocument();
            while (returnedDoc == null && retryCount < 1)
            {
                returnedDoc = await ContentService.GetPrivacyDocument();
                retryCount++;
            }

            return DetermineDateStatus(privacyReadDate, returnedDoc);
        }

        /// <summary>
        /// Gets the latest Privacy Read Date, using Default if none found
        /// </summary>
        /// <returns></returns>
        public async Task<DateTimeOffset> GetLatestPrivacyReadDate()
        {
            await Lock();

            var returnedDateTime = DateTimeOffset.Now;
            try
            {
                var user = await UserProfileService?.GetUserDoc();

                returnedDateTime = user?.CreatedOn ?? DateTimeOffset.Now;
                var stats = await GetUserStats();
                if (stats != null && stats.PrivacyReadDates != null && stats.PrivacyReadDates.Count > 0)
                {
                    returnedDateTime = stats.PrivacyReadDates.Values.Max();
                }
                else if (stats == null && DocstoreManager.IsLoggedIn())
                {
                    LogError("UserStats is null", null);
                }
            }
            catch (Exception ex)
            {
                LogError("Error getting latest Privacy date", ex);
                returnedDateTime = DateTimeOffset.Now;
            }
            finally
            {
                ReleaseLock();
            }
            return returnedDateTime;
        }

        /// <summary>
        /// Records the Terms & Conditions read date against the current T&C version
        /// </summary>
        public async Task AddToCReadDate(DateTimeOffset tocReadDate)
        {
            try
            {
                LANBEREX.Docstore.Content.LegalDoc returnedDoc = await ContentService.GetTermsAndConditionsDocument();
                string tocVersion = DateTimeOffset.Now.ToString(LegalDateFormat);
                if (returnedDoc?.LastUpdated != null)
                {
                    // The version key is the document's update time truncated to the hour. Two
                    // edits within the same hour therefore share one key.
                    tocVersion = returnedDoc?.LastUpdated.Value.ToString(LegalDateFormat);
                }
                // The overload called here takes the lock itself, so none is held in this method.
                await AddToCReadDate(tocVersion, tocReadDate);
            }
            catch (Exception ex)
            {
                LogError("Error getting ToC legal doc", ex);
            }
        }

        /// <summary>
        /// Records the Terms & Conditions read date for the given version
        /// </summary>
        public async Task AddToCReadDate(string tocVersion, DateTimeOffset tocReadDate)
        {
            await Lock();
            try
            {
                var stats = await GetUserStats();
                await UpdateTocReadDate(tocVersion, tocReadDate, stats);
            }
            catch (Exception ex)
            {
                LogError("Error saving ToC read date", ex);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Callers must hold the lock, or run inside a method that already holds it, because this
        /// is a read-modify-save. If stats is null, nothing is saved and null is returned.
        /// </summary>
        async Task<UserStats> UpdateTocReadDate(string tocVersion, DateTimeOffset tocReadDate, UserStats stats)
        {
            if (string.IsNullOrEmpty(tocVersion))
            {
                // An empty version falls back to the current hour, so calls in the same hour write
                // to the same key.
                tocVersion = DateTimeOffset.Now.ToString(LegalDateFormat);
            }
            if (stats != null)
            {
                if (stats.TocReadDates == null) stats.TocReadDates = new Dictionary<string, DateTimeOffset>();
                if (!stats.TocReadDates.ContainsKey(tocVersion))
                {
                    stats.TocReadDates.Add(tocVersion, tocReadDate);
                }
                else
                {
                    // A repeat version overwrites its date, so each version keeps only its most
                    // recent read.
                    stats.TocReadDates[tocVersion] = tocReadDate;
                }
                await Repo.SaveAsync(stats);

                // Stats are read back after saving so the caller gets the stored copy.
                stats = await GetUserStats();
            }
            return stats;
        }

        /// <summary>
        /// Records the Privacy policy read date against the current Privacy version
        /// </summary>
        public async Task AddPrivacyReadDate(DateTimeOffset privacyReadDate)
        {
            try
            {
                LANBEREX.Docstore.Content.LegalDoc returnedDoc = await ContentService.GetPrivacyDocument();
                string privacyVersion = DateTimeOffset.Now.ToString(LegalDateFormat);
                if (returnedDoc?.LastUpdated != null)
                {
                    privacyVersion = returnedDoc?.LastUpdated.Value.ToString(LegalDateFormat);
                }
                await AddPrivacyReadDate(privacyVersion, privacyReadDate);
            }
            catch (Exception ex)
            {
                LogError("Error getting Privacy legal doc", ex);
            }
        }

        /// <summary>
        /// Records the Privacy policy read date for the given version
        /// </summary>
        public async Task AddPrivacyReadDate(string privacyVersion, DateTimeOffset privacyReadDate)
        {
            await Lock();
            try
            {
                var stats = await GetUserStats();
                await UpdatePrivaycReadDate(privacyVersion, privacyReadDate, stats);
            }
            catch (Exception ex)
            {
                LogError("Error saving Privacy read date", ex);
            }
            finally
            {
                ReleaseLock();
            }
        }

        async Task<UserStats> UpdatePrivaycReadDate(string privacyVersion, DateTimeOffset privacyReadDate, UserStats stats)
        {
            if (string.IsNullOrEmpty(privacyVersion))
            {
                privacyVersion = DateTimeOffset.Now.ToString(LegalDateFormat);
            }
            if (stats != null)
            {
                if (stats.PrivacyReadDates == null) stats.PrivacyReadDates = new Dictionary<string, DateTimeOffset>();
                if (!stats.PrivacyReadDates.ContainsKey(privacyVersion))
                {
                    stats.PrivacyReadDates.Add(privacyVersion, privacyReadDate);
                }
                else
                {
                    stats.PrivacyReadDates[privacyVersion] = privacyReadDate;
                }

                await Repo.SaveAsync(stats);

                // Stats are read back after saving so the caller gets the stored copy.
                stats = await GetUserStats();
            }
            return stats;
        }

        /// <summary>
        /// Determines if readDate is earlier or later than published and last updated dates in legalDoc
        /// </summary>
        /// <returns>Indication if updater is required depending on readDate</returns>
        bool DetermineDateStatus(DateTimeOffset readDate, LANBEREX.Docstore.Content.LegalDoc legalDoc)
        {
            var lastUpdatedDate = DateTimeOffset.MinValue;
            try
            {
                if (legalDoc != null && legalDoc.LastUpdated != null)
                {
                    // A document stamped later than the current time is treated as not yet in
                    // force and never forces re-acceptance, even when the read date is older.
                    if (legalDoc.LastUpdated.Value > TimeProvider.CurrentDateTime)
                    {
                        return false; //It is possible that there is some kind of a delay in the date getting changed.
                        //So for this specific case if the publish/updated date of doc is after the current date 
                        //then we don't show new content.
                    }
                    lastUpdatedDate = legalDoc.LastUpdated.Value;
                }
                else
                {
                    LogError("Legal doc or its date for T&C/PP is null", null);
                }
            }
            catch (Exception ex)
            {
                LogError("Error determining date status", ex);
                lastUpdatedDate = DateTimeOffset.MinValue;
            }
            // Returns true only when the document's last-updated time is later than the read date.
            // With no document or no date, lastUpdatedDate stays MinValue, so the result is false
            // and no re-acceptance is asked for.
            return lastUpdatedDate > readDate;
        }

        async Task<IEnumerable<StepCountEntry>> GetStepsCountEntries(DateTimeOffset startTime, DateTimeOffset endTime)
            => await ActivityService.GetStepsCountEntries(startTime, endTime);

        public async Task<UserProgressStats> GetProgressStats(bool createIfNecessary = true)
        {
            var idmuser = await UserProfileService?.GetUserDoc();
            if (idmuser == null)
            {
                return null;
            }
            var id = UserProgressStats.CreateId(idmuser);
            var stats = await Repo.GetAsync<UserProgressStats>(id);
            // A missing document is created and saved at once, unless createIfNecessary is false,
            // in which case null is returned. No lock is taken here, unlike SaveProgressStats.
            if (stats == null && createIfNecessary)
            {
                stats = new UserProgressStats(idmuser);
                await Repo.SaveAsync(stats);
            }
            else if (stats != null && stats.SubjectId == null)
            {
                stats.SubjectId = idmuser.Id;
                await Repo.SaveAsync(stats);
            }
            return stats;
        }

        public async Task SaveProgressStats(UserProgressStats progressStats)
        {
            if (progressStats != null)
            {

                await Lock();
                try
                {
                    await Repo.SaveAsync(progressStats);
                }
                catch (Exception ex)
                {
                    LogError("Error saving progress stats", ex);
                }
                finally
                {
                    ReleaseLock();
                }
            }
        }

        public async Task SetLastActiveGoalId(string id)
        {
            await Lock();
            try
            {
                var stats = await GetUserStats();
                if (stats != null)
                {
                    stats.LastActiveGoalId = id;
                    await Repo.SaveAsync(stats);

                }
            }
            catch (Exception ex)
            {
                LogError("Error getting latest ToC date", ex);
            }
            finally
            {
                ReleaseLock();
            }
        }
        public async Task<string> GetLastActiveGoalId()
        {
            await Lock();
            string ret = null;

            try
            {
                // When there are no user stats, the dereference throws, the error is logged, and
                // null is returned.
                ret = (await GetUserStats()).LastActiveGoalId;
            }
            catch (Exception ex)
            {
                LogError("Error getting latest ToC date", ex);
            }
            finally
            {
                ReleaseLock();
            }

            return ret;
        }
    }
}
