/*
 * Checks whether an incoming notification's small icon is the app's Ic_notification drawable and
 * returns true when it is. On a mismatch it logs both ids, calls RebuildNotifications and returns
 * false. Rebuilding gets the reminders manager and notification platform from the IoC registry,
 * then removes reminders and rechecks them as at login. Finally it posts a new notification copied
 * from the incoming event args, with a CreateNew action, the current time, no repeat interval and
 * the type Reminder.
 */
using System;
using Android;
using Android.App;
using LANBEREX.Common.Mobile.Core.Services.Alerts;

namespace Pelnoro.Droid.Services.Alerts
{
    public class NotificationCompatValidator
    {
        public static bool ValidateIncomingNotification(ref Notification incomingNotification, NotificationEventArgs notificationEventArgs)
        {
            // SmallIcon is read without a null check, so the incoming notification must carry an
            // icon.
            int resourceId = incomingNotification.SmallIcon.ResId;
            int idToMatch = Resource.Drawable.Ic_notification;

            if (resourceId != idToMatch)
            {
                // Cause we always nuke old local notifications from the OS, about the best we can do is rebuild pending notifications (if any exist).
                System.Console.WriteLine($"Attempting to rebuild notifications {resourceId.ToString()} != {idToMatch}");
                RebuildNotifications(notificationEventArgs);
                return false;
            }

            return true;
        }

        private static void RebuildNotifications(NotificationEventArgs notificationEventArgs)
        {
            // Reprocess any reminders
            var remindersManager = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<LANBEREX.IDM.Mobile.Managers.Reminders.IRemindersManager>();
            var notificationPlatform = LANBEREX.IDM.Mobile.Utils.MVVMLight.IoCRegistry.Locate<INotificationPlatform>();

            System.Console.WriteLine($"rebuilding notifications with {remindersManager} and {notificationPlatform}");
            remindersManager.RemoveReminders();
            remindersManager.CheckForRemindersOnLogin();

            NotificationEventArgs alert = new NotificationEventArgs()
            {
                Id               = notificationEventArgs.Id,
                NavigationTarget = notificationEventArgs.NavigationTarget,
                Title            = notificationEventArgs.Title,
                Message          = notificationEventArgs.Message,
                Action           = NotificationEventAction.CreateNew,
                When             = DateTimeOffset.Now, //Now so we can determine how long ago event was created
                ReminderId       = notificationEventArgs.ReminderId,
                RepeatInterval   = null,
                Type             = "Reminder"
            };

            // The rebuilt alert keeps the original Id, ReminderId, title, message and navigation
            // target, and Notify is given null as its second argument.
            notificationPlatform.Notify(alert, null);
        }
    }
}
