using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    public class NotificationEventArgs : EventArgs
    {

        /// <summary>
        /// Key under which ToNavigationDataBundle stores the serialized args, so the receiver can
        /// rebuild them with FromJson.
        /// </summary>
        public const string NavBundleKeyNotificationSource = "NotificationSource";

        public const string TypeOther = "Other";
        public const string TypeStatus = "Status";
        public const string TypeReminder = "Reminder";
        public const string TypeWarning = "Warning";

        public const string CategoryDefault = "default";
        /// <summary>
        /// The constant name is spelled "Persistant" but its value is "persistent"; code that
        /// compares values must use the value.
        /// </summary>
        public const string CategoryPersistant = "persistent";

        public int Id { get; set; }
        public int ReminderId { get; set; }
        public string Tag { get; set; }
        public string Category { get; set; }
        public NotificationEventAction Action { get; set; } // creating or cancelling the notification
        public string Title { get; set; }
        public string Message { get; set; }
        public string Type { get; set; }
        [JsonIgnore]
        public object ExtraViewData { get; set; }
        public Type NavigationTarget { get; set; } // view that should be navigated to on click of the notification
        public Dictionary<string, string> NavigationDataBundle { get; set; }
        /// <summary>
        /// Defaults to the local time of construction, so a new instance fires "now" unless When is
        /// set.
        /// </summary>
        public DateTimeOffset When { get; set; } // this timestamp is usually the "scheduled" time for the notification
        public RepeatInterval? RepeatInterval { get; set; }
        public bool CloseOnClick { get; set; } = true;
        public bool ShowTimeStamp{ get; set; } = true;

        // Constructor added to make testing notifications easier
        public NotificationEventArgs()
        {
            // Every default instance has Id 1, so two unchanged instances with the same Tag share
            // one tracking id.
            Id = 1;
            When = DateTime.Now;
            Type = TypeOther;
            Action = NotificationEventAction.CreateNew;
            Category = CategoryDefault;
        }

        // convert json string into instance of this class
        public static NotificationEventArgs FromJson(string json)
        {
            return JsonConvert.DeserializeObject<NotificationEventArgs>(json);
        }

        // convert instance of this class into json
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public override string ToString()
        {
            return this.ToJson();
        }

        // call this when you want to store a notificationeventargs object, for later, as part of the notification's navigationtarget and navigationdatabundle 
        public Dictionary<string, string> ToNavigationDataBundle()
        {
            // The whole object goes under a single key, so the bundle holds one JSON string and
            // nothing else.
            return new Dictionary<string, string>() { { NavBundleKeyNotificationSource, ToJson() } };
        }

        // generates an id used by datastore to track local notifications
        public string GetTrackingId()
        {
            return FormatTrackingId(this.Id, this.Tag);
        }

        // formats a local notification tracking id
        public static string FormatTrackingId(int id, string tag)
        {
            // Example: Id 7 with Tag "med" gives "7:med"; a null Tag gives "7:".
            return string.Format("{0}:{1}", id, tag);
        }

    }
}
