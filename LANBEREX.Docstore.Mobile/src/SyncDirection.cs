namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// Specifies the direction of a directional account repository synchronization.
    /// </summary>
    public enum SyncDirection
    {
        /// <summary>
        /// Specifies a pull synchronization direction, i.e. the account repository can receive changes.
        /// </summary>
        Pull,

        /// <summary>
        /// Specifies a push synchronization direction, i.e. the acccount repository can push changes.
        /// </summary>
        Push,

        /// <summary>
        /// Specifies a push/pull synhcronization direction, i.e. the account repository is doing a full sync.
        /// </summary>
        PushPull,
    }
}
