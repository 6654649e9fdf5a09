/*
 * Per-platform backend that NotificationService forwards its calls to; viewContext passes through
 * untyped, as object.
 */
namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    public interface INotificationPlatform
    {
        void Notify(NotificationEventArgs e, object viewContext);
        void NotifyClearAll(object viewContext);

        void Alert(AlertEventArgs e, object viewContext);
        void DismissSpringboardAlert();

        void RequestAuthorization();
    }
}
