using System;
using System.Threading.Tasks;

namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    /// <summary>
    /// The AlertAsync overloads return a task that completes with the button chosen by the user.
    /// </summary>
    public interface INotificationService
    {
        /// <summary>
        /// Notify the user by fireing a local notification. The platform implementation for this notification will be automatically detected.
        /// </summary>
        /// <param name="args">Arguments that describe the notification.</param>
        /// <param name="viewContext">Require only for Android, pass the Activity</param>
        void Notify(NotificationEventArgs args, object viewContext = null);

        /// <summary>
        /// Alert the user by showing a native popup notification. The platform implementation for this popup will be automatically detected.
        /// </summary>
        /// <param name="args">Arguments that describe the alert.</param>
        /// <param name="viewContext">(optional) If running in Android pass Forms.Context cast to an Activity.</param>
        void Alert(AlertEventArgs args, object viewContext = null);

        /// <summary>
        /// Alert the user by showing a native popup notification with a simple message and confirm button. The platform implementation for this popup will be automatically detected.
        /// </summary>
        /// <param name="title">Title for the alert</param>
        /// <param name="message">Text Message to display to the user</param>
        /// <param name="confirmText">String for the confirm button</param>
        /// <param name="type">Optional category/type of the Alert</param>
        /// <param name="viewContext">(optional) If running in Android pass Forms.Context cast to an Activity.</param>
        void Alert(string title, string message, string confirmText, AlertEventType type = AlertEventType.Other, object extraViewData = null, object viewContext = null);

        /// <summary>
        /// Alert the user by showing a native popup notification. Wait for the user to respond/dismiss the popup and then act accordingly. The platform implementation for this popup will be automatically detected.
        /// </summary>
        /// <param name="args">Arguments that describe the alert.</param>
        /// <param name="viewContext">(optional) If running in Android pass Forms.Context cast to an Activity.</param>
        /// <returns>AlertButtonType indicating what response was returned by the user</returns>
        Task<AlertButtonConfig> AlertAsync(AlertEventArgs args, object viewContext = null);

        /// <summary>
        /// Alert the user by showing a native popup notification with a simple message and confirm and cancel buttons. Wait for the user to respond/dismiss the popup and then act accordingly. The platform implementation for this popup will be automatically detected.
        /// </summary>
        /// <param name="title">Title for the alert</param>
        /// <param name="message">Text Message to display to the user</param>
        /// <param name="confirmText">String for the confirm button</param>
        /// <param name="type">Optional category/type of the Alert</param>
        /// <param name="viewContext">(optional) If running in Android pass Forms.Context cast to an Activity.</param>
        /// <returns>AlertButtonType indicating what response was returned by the user</returns>
        Task<AlertButtonConfig> AlertAsync(string title, string message, string confirmText, AlertEventType type = AlertEventType.Other, object extraViewData = null, object viewContext = null);

        /// <summary>
        /// Only works on iOS.  Gracefully closes an alert presented on the Springboard for a patient who has changed sessions.
        /// </summary>
        void DismissSpringboardAlert();

        /// <summary>
        /// Asks the platform for permission to fire off notifications
        /// </summary>
        void RequestAuthorization();
    }
}
