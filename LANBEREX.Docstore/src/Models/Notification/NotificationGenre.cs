namespace LANBEREX.Docstore.Models.Notification
{
    /// <summary>
    /// High level indication of the URGENCY/GENRE of this alert/notification
    /// NOTE: If you add a genre to this list, do NOT change the number designations since
    /// it is being persisted!
    /// </summary>
    public enum NotificationGenre
    {
        /// <summary>
        /// These ordinals are persisted. Append only; Communication is 11.
        /// </summary>
        Success,
        Reminder,
        AdvisoryBanner,
        ReminderBanner,
        Advisory,
        Hazard,
        AdvisorySignal,
        LowPriorityAlarm,
        HighPriorityAlarm,
        NonTerminal,
        Terminal,
        Communication
    }
}
