/*
 * Tests the reminders manager over the IdmServices doubles by editing the shipped flags text. With
 * reminders switched on, a reminder for two days at two times must schedule four notifications and
 * save its settings, and deleting it must cancel exactly those ids. With reminders switched off,
 * the reminder is saved disabled and nothing is scheduled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Model.Notifications;
using Xunit;

namespace Pelnoro.Tests.IDM
{
    /// <summary>
    /// IdmServices sets the static LdClient.FlagsFile, so these tests share one collection, which
    /// xUnit runs one test at a time.
    /// </summary>
    [Collection("LdClient")]
    public class RemindersTests
    {
        /// <summary>
        /// Two weekdays times two times of day gives the four notifications the first test expects.
        /// </summary>
        static Reminder TwiceOnTwoDays(int id) => new Reminder
        {
            Id = id,
            ReminderName = "Check BG",
            ReminderType = ReminderTypes.LogBloodSugar,
            IsEnabled = true,
            NotificationIds = new List<int>(),
            DayOfWeek = new[] { DayOfWeek.Monday, DayOfWeek.Thursday },
            TimesOfDay = new[] { new TimeSpan(8, 0, 0), new TimeSpan(20, 30, 0) }
        };

        [Fact]
        public async Task AReminderIsScheduledOncePerDayAndTimeAndDeletingItCancelsThem()
        {
            // Puts "reminders-enabled": true right after the first opening brace of the shipped
            // text and keeps the rest of it.
            using var services = new IdmServices(flags => "{\n  \"reminders-enabled\": true," + flags.Substring(flags.IndexOf('{') + 1));
            var reminders = services.Get<IRemindersManager>();
            Assert.NotNull(reminders.GetUserReminderSettings());
            var reminder = TwiceOnTwoDays(await reminders.IncrementAndGetReminderIdAsync());

            await reminders.CreateRemindersAsync(new List<Reminder> { reminder });

            var scheduled = services.Notifications.Where(n => n.Action == NotificationEventAction.CreateNew).ToList();
            // Monday and Thursday at 08:00 and 20:30: 2 × 2 = 4.
            Assert.Equal(4, scheduled.Count);
            // Each one falls between a minute ago and seven days from now.
            Assert.All(scheduled, n => Assert.True(n.When > DateTimeOffset.UtcNow.AddMinutes(-1) && n.When <= DateTimeOffset.UtcNow.AddDays(7)));
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Thursday }, scheduled.Select(n => n.When.DayOfWeek).Distinct().OrderBy(d => d));
            Assert.Equal(4, scheduled.Select(n => n.Id).Distinct().Count());
            Assert.Contains("Check BG", services.Files["userReminderSettingsFile.json"]);

            await reminders.DeleteRemindersAsync(new List<Reminder> { reminder });
            var cancelled = services.Notifications.Where(n => n.Action == NotificationEventAction.Cancel).Select(n => n.Id);
            // The cancelled ids must match the scheduled ids, in any order.
            Assert.Equal(scheduled.Select(n => n.Id).OrderBy(i => i), cancelled.OrderBy(i => i));
        }

        [Fact]
        public async Task WithRemindersSwitchedOffNewRemindersAreStoredDisabledAndNotScheduled()
        {
            using var services = new IdmServices(flags => flags.Replace("\"reminders-enabled\": true", "\"reminders-enabled\": false"));
            var reminders = services.Get<IRemindersManager>();
            Assert.NotNull(reminders.GetUserReminderSettings());

            await reminders.CreateRemindersAsync(new List<Reminder> { TwiceOnTwoDays(await reminders.IncrementAndGetReminderIdAsync()) });

            // The settings file is read from the in-memory storage double's Files.
            Assert.Contains("\"IsEnabled\":false", services.Files["userReminderSettingsFile.json"]);
            Assert.DoesNotContain(services.Notifications, n => n.Action == NotificationEventAction.CreateNew);
        }
    }
}
