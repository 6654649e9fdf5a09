namespace LANBEREX.Docstore.Models.Notification
{
    /// <summary>
    /// How URGENT is this alert/notification to have the user deal with...?
    /// NOTE: If you add a priority to this list, do NOT change the number designations since
    /// it is being persisted!
    /// </summary>
    public enum NotificationPriority
    {
        /// <summary>
        /// These ordinals are persisted. Append only; the order runs from least to most urgent.
        /// </summary>
        Low,
        Medium,
        High,
        Critical
    }
}
