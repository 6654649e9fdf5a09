/*
 * Notify handles every notification request. A Cancel action removes both a scheduled alarm and a
 * posted notification with the args' id; otherwise BuildNotification makes the notification, which
 * is posted now by tag and id or handed to an alarm. The args' id is the request code of each
 * PendingIntent, so a later Notify or Cancel with the same id finds or replaces the same alarm.
 * Alert maps the args' buttons onto an AlertDialog, and RequestAuthorization asks for the post
 * permission.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using Xamarin.Essentials;

namespace LANBEREX.Common.Mobile.Services.Alerts.Droid
{
    /// <summary>
    /// Android notifications: a notification due now is posted at once; a later one is handed by
    /// the alarm manager, at its time, to the app's notification receiver, which posts it. Alerts
    /// are dialogs on the current activity.
    /// </summary>
    public abstract class NotificationPlatformDroid : INotificationPlatform
    {
        /// <summary>
        /// Manifest name of the app's receiver of scheduled and dismissed notifications.
        /// </summary>
        public const string ReceiverName = "md5154a99e71ac9ac58d90ab56df16afbeb.NotificationHandlerDroid";
        /// <summary>
        /// The receiver tells scheduled and dismissed broadcasts apart by these actions; the extras
        /// keys name what each one carries.
        /// </summary>
        public const string ShowAction = "NotifierDroidShowAction";
        public const string DismissAction = "NotifierDroidDismissAction";
        public const string ExtraNotificationArgs = "IntentExtraNotificationArgs";
        public const string ExtraNotification = "NotifierDroidExtraNotification";

        /// <summary>
        /// Drawable of the app that notifications show as their small icon.
        /// </summary>
        public const string SmallIconName = "ic_notification";

        /// <summary>
        /// The permission result comes back to the activity with this request code; nothing here
        /// waits for it.
        /// </summary>
        private const int NotificationPermissionRequestCode = 300;

        protected NotificationPlatformDroid(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }

        public void Notify(NotificationEventArgs e, object viewContext)
        {
            // A viewContext that is not a Context falls back to the context given to the
            // constructor.
            Notify(viewContext as Context ?? Context, e);
        }

        /// <summary>
        /// Posts, schedules or cancels the notification that the args describe; returns the
        /// notification built (null for a cancel).
        /// </summary>
        public Notification Notify(Context context, NotificationEventArgs e)
        {
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            var alarms = (AlarmManager)context.GetSystemService(Context.AlarmService);
            // The receiver is addressed by class name, so the broadcast goes to it alone.
            var show = new Intent(ShowAction).SetClassName(context, ReceiverName);

            if (e.Action == NotificationEventAction.Cancel)
            {
                // Android matches PendingIntents by request code and intent but not by extras, so
                // this bare intent finds the alarm even though it was set with the notification in
                // its extras; NoCreate gives null when there is none.
                var scheduled = PendingIntent.GetBroadcast(context, e.Id, show, PendingIntentFlags.NoCreate);
                if (scheduled != null)
                {
                    alarms.Cancel(scheduled);
                    scheduled.Cancel();
                }
                // A null tag matches a notification posted with Notify(id) alone, since that
                // overload posts with no tag.
                manager.Cancel(e.Tag, e.Id);
                return null;
            }

            var notification = BuildNotification(context, e);
            // A time now or in the past posts at once; only a later time is scheduled.
            if (e.When > DateTimeOffset.Now)
            {
                show.PutExtra(ExtraNotification, notification);
                // UpdateCurrent replaces the extras of an existing alarm with the same id, so
                // rescheduling carries the new notification.
                var pending = PendingIntent.GetBroadcast(context, e.Id, show, PendingIntentFlags.UpdateCurrent);
                var at = e.When.ToUnixTimeMilliseconds();
                if (e.RepeatInterval.HasValue)
                {
                    // The first alarm fires at the args' time and repeats by the interval;
                    // repeating alarms are inexact on newer Android, unlike the exact one-shot
                    // alarm below, which also fires while the device idles.
                    alarms.SetRepeating(AlarmType.RtcWakeup, at, IntervalMillis(e.RepeatInterval.Value), pending);
                }
                else
                {
                    alarms.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup, at, pending);
                }
            }
            else if (string.IsNullOrEmpty(e.Tag))
            {
                manager.Notify(e.Id, notification);
            }
            else
            {
                manager.Notify(e.Tag, e.Id, notification);
            }
            return notification;
        }

        private static long IntervalMillis(RepeatInterval interval)
        {
            switch (interval)
            {
                case RepeatInterval.Hourly:
                    return AlarmManager.IntervalHour;
                case RepeatInterval.Daily:
                    return AlarmManager.IntervalDay;
                default:
                    // Any interval other than hourly or daily repeats weekly: 7 × 86,400,000 =
                    // 604,800,000 ms.
                    return 7 * AlarmManager.IntervalDay;
            }
        }

        /// <summary>
        /// The notification in the args' category channel; its extras carry the args, and its
        /// dismissal is reported to the receiver.
        /// </summary>
        private static Notification BuildNotification(Context context, NotificationEventArgs e)
        {
            var json = e.ToJson();
            // The dismiss intent has its own action, so its PendingIntent stays apart from the
            // show alarm despite sharing the id.
            var dismiss = new Intent(DismissAction).SetClassName(context, ReceiverName).PutExtra(ExtraNotificationArgs, json);
            // The channel id is the args' category, or the default category when none is set; this
            // builder overload needs Android 8 or later.
            var notification = new Notification.Builder(context, e.Category ?? NotificationEventArgs.CategoryDefault)
                .SetSmallIcon(context.Resources.GetIdentifier(SmallIconName, "drawable", context.PackageName))
                .SetContentTitle(e.Title)
                .SetContentText(e.Message)
                .SetWhen(e.When.ToUnixTimeMilliseconds())
                .SetShowWhen(e.ShowTimeStamp)
                .SetAutoCancel(e.CloseOnClick)
                .SetDeleteIntent(PendingIntent.GetBroadcast(context, e.Id, dismiss, PendingIntentFlags.UpdateCurrent))
                .Build();
            // The args are also stored in the notification's own extras, so they can be read back
            // from a posted notification.
            notification.Extras.PutString(ExtraNotificationArgs, json);
            return notification;
        }

        public void NotifyClearAll(object viewContext)
        {
            // Only posted notifications are removed; scheduled alarms stay set.
            var context = viewContext as Context ?? Context;
            ((NotificationManager)context.GetSystemService(Context.NotificationService)).CancelAll();
        }

        public void Alert(AlertEventArgs e, object viewContext)
        {
            var activity = viewContext as Activity ?? Platform.CurrentActivity;
            var builder = new AlertDialog.Builder(activity)
                .SetTitle(e.Title)
                .SetMessage(e.Message)
                .SetCancelable(e.TapOutsideToDismiss);
            foreach (var button in e.Buttons)
            {
                // Each iteration captures its own button, so each handler runs the action of the
                // button it belongs to.
                EventHandler<DialogClickEventArgs> pressed = (s, a) => button.ButtonAction?.Invoke();
                // Confirm becomes the positive button, Cancel the negative one, and any other type
                // the neutral one; the dialog holds one of each, so a later button of the same
                // kind replaces the earlier.
                switch (button.ButtonType)
                {
                    case AlertButtonType.Confirm:
                        builder.SetPositiveButton(button.ButtonText, pressed);
                        break;
                    case AlertButtonType.Cancel:
                        builder.SetNegativeButton(button.ButtonText, pressed);
                        break;
                    default:
                        builder.SetNeutralButton(button.ButtonText, pressed);
                        break;
                }
            }
            // Shown on the UI thread, as Alert may be called from any thread.
            activity.RunOnUiThread(() => builder.Show());
        }

        /// <summary>
        /// Springboard alerts exist only on iOS.
        /// </summary>
        public void DismissSpringboardAlert()
        {
        }

        /// <summary>
        /// From Android 13 the user grants notifications at run time.
        /// </summary>
        public void RequestAuthorization()
        {
            var activity = Platform.CurrentActivity;
            // Nothing is asked without a current activity, below Android 13, or when the
            // permission is already granted.
            if (activity != null && Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu
                && activity.CheckSelfPermission(Manifest.Permission.PostNotifications) != Android.Content.PM.Permission.Granted)
            {
                ActivityCompat.RequestPermissions(activity, new[] { Manifest.Permission.PostNotifications }, NotificationPermissionRequestCode);
            }
        }
    }
}
