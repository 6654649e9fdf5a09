/*
 * Turns step readings into one StepCountEvent per user per day, in the offset of the reading's
 * timestamp. Each change runs under the service lock and, once it is saved or deleted, sends a
 * LogDataChangedMessage for steps with the affected day. Platform readings pass through the
 * list-based overload, which either replaces a day's breakdown or, for manual input, adds to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.Engagement;
using static LANBEREX.Docstore.Models.FhirEventObservation;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    /// <summary>
    /// Keeps one step count event a day: a day's total with its hourly breakdown, from a health
    /// platform or typed in by the user.
    /// </summary>
    public class ActivityService : ServiceBase, IActivityService
    {
        public async Task LogSteps(List<HealthPlatformDataModel> readings, FhirEventDevice source, bool isManual = false)
        {
            if (readings == null || !readings.Any())
            {
                return;
            }

            foreach (var reading in readings)
            {
                // A reading without an hourly breakdown becomes one entry that starts and ends at
                // the reading's timestamp.
                var entries = reading.HourlyActivityBreakdown;
                if (entries == null || !entries.Any())
                {
                    // The value is truncated to a whole number, and a missing reading counts as
                    // zero. For example, 1234.7 becomes 1234.
                    int steps = (int)(reading.Reading?.Value ?? 0);
                    entries = new List<EventTimeseriesLogEntry<int>>
                    {
                        new EventTimeseriesLogEntry<int> { TimeStart = reading.TimeStamp, TimeEnd = reading.TimeStamp, Value = steps }
                    };
                }

                // Each reading is logged separately, taking the lock on its own. Its success flag
                // is ignored, and a later non-manual reading for the same day replaces an earlier
                // one.
                await LogSteps(entries, reading.TimeStamp, source, isManual);
            }
        }

        public async Task<bool> LogSteps(List<EventTimeseriesLogEntry<int>> logEntries, DateTimeOffset date, FhirEventDevice source, bool isManual = false)
        {
            // Only null is rejected. An empty list goes on and sets the day's total to zero, or
            // leaves it unchanged for a manual entry.
            if (logEntries == null)
            {
                return false;
            }

            await Lock();
            try
            {
                var user = await UserProfileService.GetUserDoc();
                if (user == null)
                {
                    LogError("Cannot log steps without a user", null);
                    return false;
                }

                // Midnight is taken in the offset of the given date, so the same instant can fall
                // on a different day under another offset.
                var dayStart = new DateTimeOffset(date.Year, date.Month, date.Day, 0, 0, 0, date.Offset);
                // The first event found in the day, up to one tick before the next midnight, is
                // reused; otherwise a new event is created for that day.
                var stepEvent = (await Repo.GetEventsAsync<StepCountEvent>(dayStart, dayStart.AddDays(1).AddTicks(-1), user: user))?.FirstOrDefault()
                                ?? new StepCountEvent(user, dayStart, source);

                // A manual entry adds to the day; a platform reading replaces the day's breakdown.
                var entries = isManual && stepEvent.LogEntries != null
                    ? stepEvent.LogEntries.Concat(logEntries).ToList()
                    : logEntries;
                // The total is the sum of the kept entries. For example, a manual 500 added to a
                // day's existing 3000 gives 3500.
                stepEvent.SetValue(entries.Sum(e => e.Value), dayStart, entries);
                stepEvent.SetSourceDeviceInfo(source, isManual);

                bool saved = await Repo.SaveAsync(stepEvent);
                // The change message is sent only after a successful save, carrying that day's
                // midnight.
                if (saved)
                {
                    var msg = new LogDataChangedMessage { ActionType = ActionType.ADD };
                    msg.DataTypes.Add(LogDataType.STEPS);
                    msg.Timestamps.Add(dayStart);
                    MessageQueue?.Send(msg);
                }
                return saved;
            }
            catch (Exception ex)
            {
                LogError("Unable to log steps", ex);
                return false;
            }
            finally
            {
                ReleaseLock();
            }
        }

        public async Task<bool> DeleteSteps(string stepDocId)
        {
            await Lock();
            try
            {
                // A missing document returns false without a message.
                var stepEvent = await Repo.GetAsync<StepCountEvent>(stepDocId);
                if (stepEvent == null)
                {
                    return false;
                }

                var user = await UserProfileService.GetUserDoc();
                // Without a user, a null user id is passed to the delete.
                bool deleted = await Repo.DeleteAsync(stepEvent, user?.Id);
                if (deleted)
                {
                    var msg = new LogDataChangedMessage { ActionType = ActionType.REMOVE };
                    msg.DataTypes.Add(LogDataType.STEPS);
                    // The message carries a timestamp only when the event has one.
                    if (stepEvent.TimeStamp.HasValue) msg.Timestamps.Add(stepEvent.TimeStamp.Value);
                    MessageQueue?.Send(msg);
                }
                return deleted;
            }
            catch (Exception ex)
            {
                LogError("Unable to delete steps", ex);
                return false;
            }
            finally
            {
                ReleaseLock();
            }
        }

        public async Task<IEnumerable<StepCountEntry>> GetStepsCountEntries(DateTimeOffset startTime, DateTimeOffset endTime)
        {
            var events = await Repo.GetEventsAsync<StepCountEvent>(startTime, endTime);
            // Events without a timestamp are skipped, and a null result becomes an empty list.
            return events?.Where(e => e.TimeStamp.HasValue).Select(e => new StepCountEntry(e)).ToList()
                   ?? new List<StepCountEntry>();
        }

        public Task<StepCountEvent> GetLatestStepCountEvent()
        {
            return Repo.GetLatestFhirEventObservationAsync<StepCountEvent>();
        }
    }
}
