/*
 * Constant analytics event names for a notification being shown, scheduled, canceled or dismissed;
 * each string equals the name of its constant.
 */
namespace LANBEREX.Common.Mobile.Core.Services.Analytics
{
    public class AnalyticsServiceEvents
    {
        public const string NotificationShown = "NotificationShown";
        public const string NotificationScheduled = "NotificationScheduled";
        public const string NotificationCanceled = "NotificationCanceled";
        public const string NotificationDismissed = "NotificationDismissed";
    }
}
