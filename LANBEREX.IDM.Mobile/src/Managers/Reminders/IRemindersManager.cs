/*
 * Contract for user reminders: create, delete, toggle and list them by type, read settings, issue
 * ids, remove them all, and run the checks for login, availability and programs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Model.Notifications;

namespace LANBEREX.IDM.Mobile.Managers.Reminders
{
    public interface IRemindersManager
    {
        Task ToggleEnablementOfReminder(Reminder reminder);
        Task CreateRemindersAsync(List<Reminder> newReminders);
        Task DeleteRemindersAsync(List<Reminder> newReminders);
        UserReminderSettings GetUserReminderSettings();
        /// <summary>
        /// Returns an int id and advances the counter in the same call.
        /// </summary>
        Task<int> IncrementAndGetReminderIdAsync();
        void RemoveReminders();
        Task CheckForRemindersOnLogin();
        List<Reminder> GetRemindersByType(ReminderTypes reminderType);
        Task VerifyRemindersAvailability();
        Task CheckReminderForProgram();
    }
}
