namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    /// <summary>
    /// Enum used for Notification Create/Cancel 
    /// Create = create/update notification
    /// Cancel = cancel a notification
    /// </summary>
    public enum NotificationEventAction
    {
        /// <summary>
        /// CreateNew is the zero value and the default for new NotificationEventArgs.
        /// </summary>
        CreateNew,
        Cancel,
    }
}
