/*
 * Keeps a user's reminders in one JSON settings object, saved whole to internal storage, and turns
 * each enabled reminder into local notifications through Notifier. The settings load in the
 * background at construction. GetUserReminderSettings blocks until that load ends, and the login
 * and feature-check paths load the settings themselves when they are still null. Scheduling takes
 * a fresh notification ID per day-and-time pair from a shared counter and records it on the stored
 * reminder, which is the list that cancellation reads back. Creating, deleting, toggling and
 * disabling rewrite the file, and creation, deletion and toggling are also reported to analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Mobile.Core.Utilities;
using Xamarin.Forms;
using LANBEREX.IDM.Mobile.Model.Notifications;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.ViewModel;
using Newtonsoft.Json;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services;
using Microsoft.Extensions.Logging;

namespace LANBEREX.IDM.Mobile.Managers.Reminders
{
    public class RemindersManager : ServiceBase, IRemindersManager
    {
        /// <summary>
        /// The single in-memory copy of the saved settings. It is null until loaded and stays null
        /// when no user lookup is available and nothing is saved. Every write serialises this whole
        /// object.
        /// </summary>
        UserReminderSettings _userReminderSettings;
        /// <summary>
        /// Storage file name; each save replaces its whole content.
        /// </summary>
        const string _userReminderSettingsFile = "userReminderSettingsFile.json";
        /// <summary>
        /// Set once loading ends, whether it succeeded, found nothing or failed, so
        /// GetUserReminderSettings can stop polling.
        /// </summary>
        bool _initComplete { get; set; }



        /// <summary>
        /// Init is not awaited here, so the settings may still be loading when the constructor
        /// returns; GetUserReminderSettings waits on _initComplete for that reason. Init runs on the
        /// thread pool: begun on the UI thread, its awaits would resume there, where that wait blocks.
        /// </summary>
        public RemindersManager(IErrorHandler errorHandler) : base(errorHandler)
        {
            _initComplete = false;
            Task.Run(Init);
        }

        /// <summary>
        /// The rethrown exception faults the returned task instead of the process; it is logged
        /// first so the failure is still recorded, and waiting callers are let go.
        /// </summary>
        public async Task Init()
        {
            try
            {
                await SetUserReminderSettingsAsync();
            }
            catch (Exception e)
            {
                errorHandler.LogError(this, "Failure to initialized reminder manager", e, null);
                // Set before rethrowing; otherwise GetUserReminderSettings would keep polling
                // after a failed load.
                _initComplete = true;
                throw e;
            }
        }

        public async Task CreateRemindersAsync(List<Reminder> newReminders)
        {
            
            // When settings are not loaded, the new reminders are not kept, yet the save below
            // still runs. The file then holds the text "null", which SetUserReminderSettingsAsync
            // reads as nothing saved.
            if (_userReminderSettings != null)
            {
                _userReminderSettings.Reminders.AddRange(newReminders);
            }
            await UpdateReminderSettingAsync();
            // This may disable and unschedule every reminder, including the new ones, when the
            // reminder feature is switched off; only those still enabled are then scheduled.
            await VerifyRemindersAvailability();
            

            // Every new reminder is tracked, but only enabled ones get notifications. Scheduling
            // needs the reminder already in the stored list, because IncrementAndGetNotificationId
            // finds it there by Id to record the IDs.
            newReminders.ForEach((Reminder reminder) =>
            {
                TrackReminderCreated(reminder);
                if (reminder.IsEnabled) ScheduleReminder(reminder);
            });

        }

        /// <summary>
        /// Creates one notification per day and time pair. A reminder on Monday and Friday at 08:00
        /// and 20:00 yields four notifications, each with its own newly allocated ID.
        /// </summary>
        void ScheduleReminder(Reminder reminder)
        {

            reminder.DayOfWeek.ToList().ForEach((day) =>
            {
                reminder.TimesOfDay.ToList().ForEach((time) =>
                {
                    DateTimeOffset reminderDate;
                    var dateNow = DateTimeOffset.Now;
                    var dayOfWeek = dateNow.DayOfWeek;

                    // Today is used only while the time is still ahead. For example, on Tuesday at
                    // 09:00, a Tuesday 10:00 slot stays today, while a Tuesday 08:00 slot goes
                    // through GetNextDate to next Tuesday.
                    if (day == dayOfWeek && time > dateNow.TimeOfDay)
                    {
                        reminderDate = new DateTimeOffset(dateNow.Year, dateNow.Month, dateNow.Day,
                        time.Hours, time.Minutes, time.Seconds, TimeSpan.Zero);
                    }
                    else
                    {
                        var nextDate = GetNextDate(dateNow, day);
                        reminderDate = new DateTimeOffset(nextDate.Year, nextDate.Month, nextDate.Day,
                            time.Hours, time.Minutes, time.Seconds, TimeSpan.Zero);
                    }

                    // Title and message come from the same random index, so they stay a matched
                    // pair.
                    var titleMessage = GetReminderTitleMessagePair(reminder);
                    // Allocating the Id here also appends it to the stored reminder's
                    // NotificationIds, which UnscheduleReminder and DeleteRemindersAsync later
                    // cancel. No repeat interval is set; CheckForRemindersOnLogin rebuilds the
                    // schedule from the current date.
                    var notificationEvent = new NotificationEventArgs()
                    {
                        Id = IncrementAndGetNotificationId(reminder),
                        NavigationTarget = GetReminderNavigationTarget(reminder),
                        Title = titleMessage.Item1,
                        Message = titleMessage.Item2,
                        Action = NotificationEventAction.CreateNew,
                        When = reminderDate,
                        ReminderId = reminder.Id,
                        RepeatInterval = null,
                        Type = "Reminder"
                    };
                    Notifier.Notify(notificationEvent, null);
                });
            });

        }

        public Task DeleteRemindersAsync(List<Reminder> removeReminders)
        {
            removeReminders.ForEach((Reminder reminder) =>
            {
                // IDs are read from the stored copy found by Id, since that is where
                // IncrementAndGetNotificationId recorded them.
                _userReminderSettings.Reminders.FirstOrDefault(r => r.Id == reminder.Id).NotificationIds.ToList().ForEach((id)=> {
                    var notificationEvent = new NotificationEventArgs()
                    {
                        Id = id,
                        Action = NotificationEventAction.Cancel
                    };
                    Notifier.Notify(notificationEvent, null);
                });
                TrackReminderDeleted(reminder);
                _userReminderSettings.Reminders.Remove(reminder);
            });

            // All deletions are saved in one write after the loop.
            return UpdateReminderSettingAsync();
        }

        public Task ToggleEnablementOfReminder(Reminder toggleReminder)
        {
            if (toggleReminder == null)
            {
                return null;
            }

            //Toggle State of Reminder
            _userReminderSettings.Reminders.FirstOrDefault(reminder => reminder.Id == toggleReminder.Id).IsEnabled = toggleReminder.IsEnabled;

            //Schedule / Unschedule Based on Updated Status
            if (toggleReminder.IsEnabled)
            {
                TrackReminderEnabled(toggleReminder);
                ScheduleReminder(toggleReminder);
            }
            else
            {
                TrackReminderDisabled(toggleReminder);
                UnscheduleReminder(toggleReminder);
            }
            return UpdateReminderSettingAsync();
        }

        void UnscheduleReminder(Reminder toggleReminder)
        {
            // Iterates a snapshot of the passed reminder's IDs. Each cancelled ID is then dropped
            // from the stored reminder by rebuilding and reassigning its list, so a later
            // unschedule does not cancel it again. Nothing is saved here; the change reaches
            // storage with the next write of the settings.
            toggleReminder.NotificationIds.ToList().ForEach((id) =>
            {
                var notificationEvent = new NotificationEventArgs()
                {
                    Id = id,
                    Action = NotificationEventAction.Cancel
                };
                Notifier.Notify(notificationEvent, null);
                var ids = _userReminderSettings.Reminders.FirstOrDefault(r => r.Id == toggleReminder.Id).NotificationIds.ToList();
                ids.Remove(id);
                _userReminderSettings.Reminders.FirstOrDefault(r => r.Id == toggleReminder.Id).NotificationIds = ids;
            });
        }
        /// <summary>
        /// Polls in 100 ms steps while settings are null and loading has not ended. It can still
        /// return null when loading finished without settings, for example with no user lookup and
        /// no saved file.
        /// </summary>
        public UserReminderSettings GetUserReminderSettings()
        {
            if (_userReminderSettings == null)
            {
                while (!_initComplete)
                {
                    Thread.Sleep(100);
                }
            }
            return _userReminderSettings;
        }


        /// <summary>
        /// The counter starts at 0 in fresh settings, so the first call returns 1. The increment is
        /// saved before the value is returned.
        /// </summary>
        public async Task<int> IncrementAndGetReminderIdAsync()
        {
            _userReminderSettings.ReminderIdCounter++;

            await UpdateReminderSettingAsync();
            return _userReminderSettings.ReminderIdCounter;
        }

        /// <summary>
        /// Returns the new ID at once while the save runs in the background, unawaited, because
        /// callers such as ScheduleReminder are synchronous.
        /// </summary>
        public int IncrementAndGetNotificationId(Reminder reminder)
        {
            _userReminderSettings.NotificationIdCounter++;

            var ids = _userReminderSettings.Reminders.FirstOrDefault(r => r.Id == reminder.Id).NotificationIds.ToList();
            ids.Add(_userReminderSettings.NotificationIdCounter);
            _userReminderSettings.Reminders.FirstOrDefault(r => r.Id == reminder.Id).NotificationIds = ids;
            Task.Run(async () =>
            {

                await UpdateReminderSettingAsync();
            });
            return _userReminderSettings.NotificationIdCounter;
        }

        public void RemoveReminders()
        {
            try
            {
                // Cancels notifications of enabled reminders only and leaves their IsEnabled flags
                // and the saved file as they are; VerifyRemindersAvailability disables them
                // afterwards.
                var enabledReminders = _userReminderSettings?.Reminders.Where(r => r.IsEnabled);
                if (enabledReminders.Count() > 0)
                {
                    foreach (var reminder in enabledReminders)
                    {
                        UnscheduleReminder(reminder);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Throwing an exception in RemoveRemindersOnLogout() => " + e.Message);
                LogWarning("Failure to clean up reminders on logout", e);
            }
        }

        public async Task CheckForRemindersOnLogin()
        {
            try
            {
                // Holds the base-class lock, which CheckReminderForProgram also takes, and
                // releases it in finally even on failure.
                await Lock();
                // Loads the settings here when the constructor's load ended without them, for
                // example before a user lookup was available.
                if (_userReminderSettings == null) await SetUserReminderSettingsAsync();
                _userReminderSettings?.Reminders.Where(r => r.IsEnabled).ToList().ForEach(reminder =>
                {
                    // Cancelling first clears the reminder's old IDs, so rescheduling leaves one
                    // set of notifications instead of adding a second.
                    UnscheduleReminder(reminder);
                    ScheduleReminder(reminder);
                });

            }
            catch (Exception e)
            {
                Console.WriteLine("Throwing an exception in CheckForRemindersOnLogin() => " + e.Message);
                LogWarning("Failure to re-schedule reminders on login", e);
            }
            finally
            {
                ReleaseLock();
            }
        }

        public List<Reminder> GetRemindersByType(ReminderTypes reminderType)
        {
            try
            {
                // Only enabled reminders of the type are returned, and null when settings are not
                // loaded, so callers check for null.
                return _userReminderSettings?.Reminders.Where(r => r.IsEnabled && r.ReminderType == reminderType).ToList();
            }
            catch (Exception e)
            {
                Console.WriteLine("Throwing an exception in GetRemindersByType() => " + e.Message);
                return null;
            }

        }

        void UpdateCurrentNotificationId(NotificationEventArgs notification)
        {
            // Records which notification last belongs to the reminder; the save runs in the
            // background without waiting.
            _userReminderSettings.Reminders.FirstOrDefault(reminder => reminder.Id == notification.ReminderId).CurrentNotificationId = notification.Id;
            Task.Run(async () =>
            {
                await UpdateReminderSettingAsync();
            });
        }

        async Task SetUserReminderSettingsAsync()
        {
            if (_userReminderSettings == null)
            {
                // The user lookup is fetched first so the saved settings can be matched to the
                // current user.
                var lookUp = await UserProfileService.GetUserLookup(false);
                // ConfigureAwait(false) lets the rest of the method continue on a pool thread
                // rather than the captured context.
                var remindersString = await InternalStorageService.ReadASCIIAsync(_userReminderSettingsFile).ConfigureAwait(false);
                // A null result, empty text, or the text "null" (what JsonConvert writes for null
                // settings) all count as nothing saved. Defaults are created only when a user is
                // known.
                if (remindersString == null || remindersString.Equals(string.Empty) || remindersString.Equals("null"))
                {
                    if (lookUp != null)
                    {
                        await SetDefaultReminderValue(lookUp?.IdmUserId);
                    }
                   
                }
                else
                {
                    _userReminderSettings = JsonConvert.DeserializeObject<UserReminderSettings>(remindersString);
                    // Settings without an owner are claimed by the current user.
                    if (_userReminderSettings.UserId == null)
                    {
                        _userReminderSettings.UserId = lookUp?.IdmUserId;
                    }
                    // Settings saved for another user are replaced with empty defaults and the
                    // file is overwritten. With no lookup, the ids differ, but
                    // SetDefaultReminderValue ignores a null id, so the loaded settings stay.
                    if (_userReminderSettings.UserId != lookUp?.IdmUserId)
                    {
                        await SetDefaultReminderValue(lookUp?.IdmUserId);
                    }
                }
            }
            // Reached on every path that did not throw, including when nothing was loaded.
            _initComplete = true;
        }

        async Task SetDefaultReminderValue(string userID)
        {
            // With no user id, nothing is created or saved and the current settings remain.
            if (userID != null)
            {
                // Fresh, empty settings owned by this user, written to storage at once.
                _userReminderSettings = new UserReminderSettings()
                {
                    UserId = userID,
                    ReminderIdCounter = 0,
                    Reminders = new List<Reminder>(),
                    RemindersEnabled = false,
                    NotificationIdCounter = 0
                };
                await UpdateReminderSettingAsync();
            }
           
        }

        Tuple<string, string> GetReminderTitleMessagePair(Reminder selectedReminder)
        {
            var rand = new Random();
            var titles = new List<string>();
            var messages = new List<string>();
            var title = string.Empty;
            var message = string.Empty;
           
            // Titles and messages at the same index belong together. InjectPROReminder has two
            // pairs; the other listed types have four.
            switch (selectedReminder.ReminderType)
            {
                case ReminderTypes.LogInsulin:
                    titles = new List<string>() { AppResources.InsulinTitle1, AppResources.InsulinTitle2, AppResources.InsulinTitle3, AppResources.InsulinTitle4 };
                    messages = new List<string>() { AppResources.InsulinMessage1, AppResources.InsulinMessage2, AppResources.InsulinMessage3, AppResources.InsulinMessage4 };
                    break;
                case ReminderTypes.LogBloodSugar:
                    titles = new List<string>() { AppResources.BloodGlucoseTitle1, AppResources.BloodGlucoseTitle2, AppResources.BloodGlucoseTitle3, AppResources.BloodGlucoseTitle4 };
                    messages = new List<string>() { AppResources.BloodGlucoseMessage1, AppResources.BloodGlucoseMessage2, AppResources.BloodGlucoseMessage3, AppResources.BloodGlucoseMessage4 };
                    break;

                case ReminderTypes.SiteRotationReminder:
                    titles = new List<string>() { AppResources.SiteRotationTitle1, AppResources.SiteRotationTitle2, AppResources.SiteRotationTitle3, AppResources.SiteRotationTitle4 };
                    messages = new List<string>() { AppResources.SiteRotationMessage1, AppResources.SiteRotationMessage2, AppResources.SiteRotationMessage3, AppResources.SiteRotationMessage4 };
                    break;

                case ReminderTypes.InjectPROReminder:
                    titles = new List<string>() { AppResources.InjectPROTitle1, AppResources.InjectPROTitle2 };
                    messages = new List<string>() { AppResources.InjectPROMessage1, AppResources.InjectPROMessage2};
                    break;
            }
            // The upper bound of rand.Next is exclusive, so the index runs from 0 to Count minus
            // 1.
            var index = rand.Next(0, titles.Count);
            title = titles[index];
            message = messages[index];

            return new Tuple<string, string>(title, message);
        }

        /// <summary>
        /// Every reminder opens the same view model, whatever its type.
        /// </summary>
        Type GetReminderNavigationTarget(Reminder reminder)
        {
            return typeof(LogDataViewModel);
        }

        async Task UpdateReminderSettingAsync()
        {
            // The whole object is serialised; a null settings object is written as "null".
            var json = JsonConvert.SerializeObject(_userReminderSettings);
            await InternalStorageService.WriteASCIIAsync(_userReminderSettingsFile,json,FileWriteMode.REPLACE);
        }

        DateTimeOffset GetNextDate(DateTimeOffset date, DayOfWeek dayOfWeek)
        {
            // DayOfWeek numbers run from Sunday 0 to Saturday 6, so this difference ranges from -6
            // to 6.
            int dayDifference = (int)dayOfWeek - (int)date.DayOfWeek;

            // Called with the current time, the date offset is normally 0, so this equals
            // dayDifference.
            int todayDifference = date.Date.Subtract(DateTime.Today).Days + dayDifference;

            // For example, on Wednesday (3) asking for Monday (1), the difference of -2 is
            // negative and becomes 5, giving the Monday five days on.
            if (todayDifference < 0 || todayDifference >= 7 && dayDifference < 0)
            {
                dayDifference += 7;
            }

            dayDifference %= 7;

            // A same-day target gives 0, which becomes 7. ScheduleReminder only reaches this for
            // today's weekday once the time has passed, so the slot moves to next week. Friday
            // from Wednesday stays 2.
            dayDifference += (dayDifference == 0 ? 7 : 0);
            // The time of day of date is kept; ScheduleReminder uses only its year, month and day.
            return date.AddDays(dayDifference);
        }

        async Task DisableReminders()
        {
            try
            {
                // Every stored reminder is switched off, not only the enabled ones, and then saved
                // once. Failures are logged as warnings and not rethrown.
                foreach (var reminder in _userReminderSettings.Reminders)
                {
                    reminder.IsEnabled = false;
                }
                await UpdateReminderSettingAsync();
            }
            catch (Exception e)
            {
                LogWarning("Failure to disable reminders", e);
            }
        }

        #region  Tracking Related Method
        /// <summary>
        /// The tracking tasks are returned, but callers in this class do not await them.
        /// </summary>
        Task TrackReminderCreated(Reminder reminder)
        {
            return AnalyticsService.TrackEvent("Reminder Created", GetReminderDetails(reminder, "Reminder Created"));
        }

        Task TrackReminderDeleted(Reminder reminder)
        {
            return AnalyticsService.TrackEvent("Reminder Deleted", GetReminderDetails(reminder, "Reminder Deleted"));
        }

        Task TrackReminderDisabled(Reminder reminder)
        {
            return AnalyticsService.TrackEvent("Reminder Disabled", GetReminderDetails(reminder, "Reminder Disabled"));
        }

        Task TrackReminderEnabled(Reminder reminder)
        {
            return AnalyticsService.TrackEvent("Reminder Enabled", GetReminderDetails(reminder, "Reminder Enabled"));
        }

        public Task TrackReminderOpened(NotificationEventArgs notificationEventArgs)
        {
            // Uses only the notification's own message and scheduled time, without looking up the
            // reminder.
            var properties = new Dictionary<string,string>();
            properties.Add("Reminder Message", notificationEventArgs.Message);
            properties.Add("Reminder Sent", notificationEventArgs.When.ToString());

            return AnalyticsService.TrackEvent("Reminder Opened", properties);
        }

        public Task TrackRemindersDismissed(NotificationEventArgs notificationEventArgs)
        {
            // The reminder is looked up in the stored settings by the notification's ReminderId,
            // so the details reflect what is saved.
            var reminder = GetReminderByID(notificationEventArgs.ReminderId);
            var properties = GetReminderDetails(reminder, "Reminder Dismissed");
            properties.Add("Reminder Message", notificationEventArgs.Message);
            return AnalyticsService.TrackEvent("Reminder Opened", properties);
        }

        public Task TrackReminderSent(NotificationEventArgs notificationEventArgs)
        {
            var reminder = GetReminderByID(notificationEventArgs.ReminderId);
            var properties = GetReminderDetails(reminder, "Reminder Dismissed");
            properties.Add("Reminder Message", notificationEventArgs.Message);
            return AnalyticsService.TrackEvent("Reminder Opened", properties);
        }
        Reminder GetReminderByID(int id)
        {
            // Null when settings are not loaded or no reminder has that Id.
            return _userReminderSettings?.Reminders.FirstOrDefault(x => x.Id == id);
        }

        Dictionary<string,string> GetReminderDetails(Reminder reminder, string trackingEvent)
        {
            // Id and type description are added for every event. The event name then picks one
            // extra timestamp property, and any other name adds nothing more.
            var properties = new Dictionary<string, string>()
                    {
                        {"Id", reminder.Id.ToString() },
                        {"ReminderType" , reminder.ReminderType?.GetEnumDescriptionValue() },
                     };
            switch (trackingEvent)
            {
                // Creation also records the schedule: days as enum names such as Monday, times in
                // TimeSpan's default format such as 08:30:00, and each list joined by
                // DelimiterHelper.
                case "Reminder Created":
                    properties.Add("Time Created", DateTimeOffset.Now.ToString());
                    
                    var days = new List<string>();
                    reminder.DayOfWeek.ToList().ForEach(day =>
                    {
                        days.Add(day.ToString());
                    });

                    var times = new List<string>();
                    reminder.TimesOfDay.ToList().ForEach(time =>
                    {
                        times.Add(time.ToString());
                    });

                    properties.Add("Days of the week", DelimiterHelper.DelimitList(days));
                    properties.Add("Times of the day", DelimiterHelper.DelimitList(times));
                   
                    break;
                case "Reminder Opened":
                    properties.Add("Time Opened", DateTimeOffset.Now.ToString());
                    break;
                case "Reminder Deleted":
                    properties.Add("Time Deleted", DateTimeOffset.Now.ToString());
                    break;
                case "Reminder Enabled":
                    properties.Add("Time Enabled", DateTimeOffset.Now.ToString());
                    break;
                case "Reminder Disabled":
                    properties.Add("Time Disabled", DateTimeOffset.Now.ToString());
                    break;

                case "Reminder Dismissed":
                    properties.Add("Time Dismissed", DateTimeOffset.Now.ToString());
                    break;
            }


            return properties;
        }
        #endregion

        public async Task VerifyRemindersAvailability()
        {
            try
            {
                // When the feature is off, notifications are cancelled before the flags are
                // cleared. RemoveReminders only picks reminders that are still enabled, so
                // reversing the order would leave their notifications scheduled.
                if (!FeatureEnabledService.IsReminderEnabled())
                {
                    if(_userReminderSettings == null)
                    {
                        // Loaded first so there is something to cancel and disable.
                        await SetUserReminderSettingsAsync();
                    }
                    RemoveReminders();
                    await DisableReminders();
                }
            }
            catch (Exception e)
            {

                // Failures are logged as warnings only, so CreateRemindersAsync goes on to
                // scheduling.
                LogWarning("Failure to verify RemindersAvailability", e);
            }
        }

       
        public async Task CheckReminderForProgram()
        {
            try
            {
                await Lock();
                // When the program counts as complete or over, enabled InjectPRO reminders are
                // deleted, which cancels their notifications and saves once. Disabled reminders of
                // that type are not returned by GetRemindersByType and stay.
                if (FeatureEnabledService.IsProgramCompleteOrOver("de_diga1_complete", ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id", null)))
                {
                    var reminders = GetRemindersByType(ReminderTypes.InjectPROReminder);
                    if (reminders != null)
                    {
                        await DeleteRemindersAsync(reminders);
                    }
                }
            }
            catch(Exception e)
            {
                // The error is logged, and the lock is still released in finally.
                LogError("Cannot check reminder for program completion of Diga User",e);
            }
            finally
            {
                ReleaseLock();
            }
            
        }
    }
}
