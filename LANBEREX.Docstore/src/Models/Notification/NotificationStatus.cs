namespace LANBEREX.Docstore.Models.Notification
{
    /// <summary>
    /// The current state of the underlying notification/alert
    /// </summary>
    public enum NotificationStatus
    {
        /// <summary>
        /// Active is 0 and is the default.
        /// </summary>
        Active,
        Inactive,
        Escalated,
        Dismissed
    }
}
