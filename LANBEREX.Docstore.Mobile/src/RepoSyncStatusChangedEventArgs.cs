using System;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// Provides event information about a sync status change event.
    /// </summary>
    public class RepoSyncStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the directional status.
        /// </summary>
        /// <value>The directional status.</value>
        public DirectionalRepoSyncStatus DirectionalStatus { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepoSyncStatusChangedEventArgs"/> class.
        /// </summary>
        /// <param name="status">The current directional sync status.</param>
        public RepoSyncStatusChangedEventArgs(DirectionalRepoSyncStatus status)
        {
            // The status reference is stored as given, not copied. Later changes to that status
            // object are visible to handlers through these args.
            DirectionalStatus = status;
        }
    }
}
