/*
 * Alert categories; NotificationService overloads default AlertType to Other.
 */
using Newtonsoft.Json;

namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    public enum AlertEventType
    {
        Other,
        Status,
        Reminder,
        Warning,
        Error,
        Custom
    }
}
