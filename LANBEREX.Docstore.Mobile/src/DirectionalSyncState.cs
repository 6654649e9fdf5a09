namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// Specifies the state of a directional account repository synchronization.
    /// </summary>
    public enum DirectionalSyncState
    {
        /// <summary>
        /// Synchronization is not running and will not restart on its own.
        /// </summary>
        Offline,

        /// <summary>
        /// Synchronization is attempting to establish a connection.
        /// </summary>
        Connecting,

        /// <summary>
        /// Synchronization is actively resolving and fetching changes / documents.
        /// </summary>
        Busy,

        /// <summary>
        /// Synchronization is waiting for connection(s) to resolve in order to resume pushing / pulling.
        /// </summary>
        Waiting,

        /// <summary>
        /// Synchronization is stopped. If everything was pushed/pulled, this indicates sync is complete. If this
        /// signifies sync is not complete, a stop has been requested and an attempt to perform the requested action
        /// will be attempted.
        /// </summary>
        Stopped,
    }
}
