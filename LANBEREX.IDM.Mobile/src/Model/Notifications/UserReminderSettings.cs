/*
 * Holds one user's reminder settings: an overall enabled flag, the Reminder list, and integer
 * counters for reminder and notification ids.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Model.Notifications
{
    public class UserReminderSettings
    {
        public string UserId { get; set; }
        public bool RemindersEnabled { get; set; }
        public List<Reminder> Reminders { get; set; }
        public int ReminderIdCounter { get; set; }
        public int NotificationIdCounter { get; set; }
    }
}
