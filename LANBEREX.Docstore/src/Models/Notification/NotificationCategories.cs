namespace LANBEREX.Docstore.Models.Notification
{
    /// <summary>
    /// High level indication of what CATEGORY of alert this is
    /// NOTE: If you add a category to this list, do NOT change the number designations since
    /// it is being persisted!
    /// </summary>
    public enum NotificationCategories
    {
        /// <summary>
        /// These ordinals are persisted. Add new categories only at the end. Custom currently has
        /// ordinal 11.
        /// </summary>
        IddBattery,
        WcBattery,
        IddExpiring,
        InsulinSuspended,
        Reservoir,
        IddError,
        Occlusion,
        TempBasalRate,
        BolusDelivery,
        OverInfusion,
        IddAutoOff,
        Custom
    }
}
