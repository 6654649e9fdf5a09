using Android.App;

namespace LANBEREX.Common.Droid.Services.Alerts
{
    /// <summary>
    /// A notification channel of the app, by the category name that NotificationEventArgs carry.
    /// </summary>
    public class NotificationCategory
    {
        public NotificationCategory(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; set; }

        public string DisplayDescription { get; set; }

        public NotificationVisibility LockscreenVisibility { get; set; }

        public bool ShowBadge { get; set; }
    }
}
