/*
 * Turns each category into an Android notification channel with its importance, description, lock
 * screen visibility and badge setting, once, when the notifier is built. Channels are made before
 * any notification can name them.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using LANBEREX.Common.Mobile.Services.Alerts.Droid;

namespace LANBEREX.Common.Droid.Services.Alerts
{
    /// <summary>
    /// The app's notifier: its categories become Android notification channels when it is made.
    /// </summary>
    public class RalrenorNotifierDroid : NotificationPlatformDroid
    {
        public RalrenorNotifierDroid(Context context, List<NotificationCategory> categories)
            : base(context)
        {
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            foreach (var category in categories)
            {
                var channel = new NotificationChannel(category.Id, category.Name, category.Importance)
                {
                    Description = category.DisplayDescription,
                    LockscreenVisibility = category.LockscreenVisibility
                };
                channel.SetShowBadge(category.ShowBadge);
                // Creating a channel whose id already exists keeps the importance it already has;
                // Android takes only the new name and description.
                manager.CreateNotificationChannel(channel);
            }
        }
    }
}
