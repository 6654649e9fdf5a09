namespace LANBEREX.Common.Mobile.Core.Services.Alerts
{
    /// <summary>
    /// Enum used for repeating local notifications
    /// </summary>
    public enum RepeatInterval
    {
        /// <summary>
        /// Weekly is the zero value; NotificationEventArgs holds it as nullable, where null means
        /// the notification does not repeat.
        /// </summary>
        Weekly,
        Daily,
        Hourly
    }
}
