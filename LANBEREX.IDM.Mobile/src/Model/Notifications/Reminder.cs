/*
 * Holds a named reminder's schedule: times of day and weekdays with their display strings, an
 * optional type and its text, an enabled flag and notification ids.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Model.Notifications
{
    public class Reminder
    {
        public int Id { get; set; }

        public int CurrentNotificationId { get; set; }

        public string ReminderName { get; set; }

        public IEnumerable<TimeSpan> TimesOfDay { get; set; }

        public IEnumerable<DayOfWeek> DayOfWeek { get; set; }

        public IEnumerable<string> DayOfWeekStrings { get; set; }

        /// <summary>
        /// Nullable, so a reminder may have no type.
        /// </summary>
        public ReminderTypes? ReminderType { get; set; }

        public string ReminderTypeString { get; set; }

        public bool IsEnabled { get; set; }

        public IEnumerable<int> NotificationIds { get; set; }
    }
}
