namespace LANBEREX.Docstore.Models.Notification
{
    /// <summary>
    /// The escalation type of notification
    /// </summary>
    public enum NotificationSubGenre
    {
        /// <summary>
        /// Standard is 0, meaning no escalation.
        /// </summary>
        Standard,
        Escalating,
        Repeating
    }
}
