/*
 * Handles broadcasts for scheduled reminders. A dismiss action records the dismissal, and any
 * other action posts the notification carried in the intent and records that the reminder was
 * sent. The reminders manager comes from the IoC registry; if it cannot be resolved, the app
 * services are started again in this process and the lookup is repeated. Every failure is logged
 * and swallowed inside OnReceive.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Services.Auth;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Pelnoro.Droid.Services.Alerts
{
    [BroadcastReceiver(Name = "md5154a99e71ac9ac58d90ab56df16afbeb.NotificationHandlerDroid", Exported = false)]
    public class NotificationHandlerDroid : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                Logger.Debug("Testing hit notification.");

                if (intent == null || context == null)
                {
                    return;
                }
                    
                Logger.Debug("Intent and context are not null");

                // The cast to the concrete RemindersManager throws if the registry holds a
                // different IRemindersManager, which also leads into the catch below.
                RemindersManager remindersManager = null;
                try
                {
                    Logger.Debug("Attempting to access registered service");
                    remindersManager =
                        (RemindersManager) IoCRegistry.Locate<IRemindersManager>(true);
                    Logger.Debug("got reminder manager");
                }
                catch (Exception e)
                {
                    Logger.Error("Failure to get services", e);
                    Logger.Debug($"failure to get reminder manager: {e.Message} ");

                    // if we were not able to get the remindersmanager, 
                    // it probably means that the user was closing the application in a way that it terminates the process
                    // completely from memory, so we try and init them
                    InitBackgroundServices(context);
                    
                    // This second lookup sits outside the inner try, so if it fails as well, the
                    // outer catch logs the error and nothing is shown.
                    remindersManager =
                        (RemindersManager)IoCRegistry.Locate<IRemindersManager>(true);

                    Logger.Debug("successfully loaded reminder manager");
                }
            
                // Dismiss intents carry the notification arguments as JSON in an extra, not as a
                // parcelled Notification.
                if (intent.Action == "NotifierDroidDismissAction")
                {
                    var notificationArgs =
                        JsonConvert.DeserializeObject<NotificationEventArgs>(
                            intent.GetStringExtra("IntentExtraNotificationArgs"));
                
                    remindersManager.TrackRemindersDismissed(notificationArgs);
                    return;
                }

                Logger.Debug("We didn't dismiss the notification");
            
                // The cast assumes the extra holds a Notification; if it is absent, reading Extras
                // below throws and the outer catch ends handling.
                var notification = (Notification) intent.GetParcelableExtra("NotifierDroidExtraNotification");
                
                Logger.Debug($"notification that was sent => {notification}");
            
                var notificationExtrasBundle = notification.Extras;
                Logger.Debug($"got extras => {notificationExtrasBundle}");

                // Convert keys
                var extraDictionary = notificationExtrasBundle.KeySet()
                    .ToDictionary(key => key, key => notificationExtrasBundle.Get(key));
            
                // A notification is posted or tracked only when its extras hold the serialized
                // arguments; without them, nothing more happens.
                if (extraDictionary.TryGetValue("IntentExtraNotificationArgs", out var value))
                {
                    var notificationArgs = JsonConvert.DeserializeObject<NotificationEventArgs>(value.ToString());

                    Logger.Debug($"got args => {notificationArgs}");
                    var notificationManager = (NotificationManager) context.GetSystemService(Context.NotificationService);
                    
                    // The validator takes the notification by ref and may swap it for another
                    // instance before it is posted. A failed check skips posting, but the reminder
                    // is still tracked as sent.
                    if (NotificationCompatValidator.ValidateIncomingNotification(ref notification, notificationArgs))
                    {
                        Logger.Debug("Notification was valid");

                        // Android identifies a posted notification by tag and id together, so the
                        // tagged overload is used only when a tag is set. Reposting the same pair
                        // replaces the earlier notification.
                        if (string.IsNullOrEmpty(notificationArgs.Tag))
                        {
                            Logger.Debug($"Calling notification manager with notification id =>{notificationArgs.Id}");

                            notificationManager.Notify(notificationArgs.Id, notification);
                        }
                        else
                        {
                            notificationManager.Notify(notificationArgs.Tag, notificationArgs.Id, notification);
                        }
                    }

                    remindersManager.TrackReminderSent(notificationArgs);
                }
            }
            catch (Exception e)
            {
                Logger.Debug("We are throwing an exception in OnReceive()");
                Logger.Error("Error parsing notification", e);
            }
        }

        /// <summary>
        /// Init all background services so the user will be able to complete the cycle over and over again without the process termination
        /// </summary>
        private Task<StartSyncResult> InitBackgroundServices(Context context)
        {
            // OnReceive does not await the returned task, so the retried lookup runs as soon as
            // these calls return, while InitLoggedUser may still be in progress.
            MainApplication.RegisterServicesInBackground(context);
            
            App.InitCriticalServicesInBackground();
            
            return
                ((AppStateManager) IoCRegistry.Locate<IAppStateManager>(true)).InitLoggedUser(false);
        }
    }
}
