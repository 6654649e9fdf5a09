using Couchbase.Lite;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// An account repository sync status.
    /// </summary>
    public class RepoSyncStatus
    {
        /// <summary>
        /// Gets or sets the pull synchronization status.
        /// </summary>
        /// <value>The pull status.</value>
        public DirectionalRepoSyncStatus DirectionalStatus { get; set; }

        /// <summary>
        /// Determines whether this instance is sync completed.
        /// </summary>
        /// <returns><c>true</c> if this instance is sync completed; otherwise, <c>false</c>.</returns>
        public bool IsSyncCompleted() => IsSyncCompleted(DirectionalStatus);

        /// <summary>
        /// Determines whether this instance is sync completed.
        /// </summary>
        /// <returns><c>true</c> if this instance is sync completed; otherwise, <c>false</c>.</returns>
        public static bool IsSyncCompleted(DirectionalRepoSyncStatus pullStatus) =>
            pullStatus?.IsSyncCompleted() ?? false;

        /// <summary>
        /// Gets the percent complete.
        /// </summary>
        /// <value>The percent complete, on a scale of 0 to 100.</value>
        public ulong PercentComplete() => PercentComplete(DirectionalStatus);

        /// <summary>
        /// Gets the percent complete.
        /// </summary>
        /// <returns>The percent complete, on a scale of 0 to 100.</returns>
        /// <param name="pullStatus">The sync status.</param>
        public static ulong PercentComplete(DirectionalRepoSyncStatus pullStatus) =>
            pullStatus?.PercentCompleted() ?? 0;

        /// <summary>
        /// Determines whether this sync result is an authentication error.
        /// </summary>
        /// <returns><c>true</c> if this instance is an authentication error; otherwise, <c>false</c>.</returns>
        public bool IsAuthenticationError() => IsAuthenticationError(DirectionalStatus);

        /// <summary>
        /// Determines whether this sync result is an authentication error.
        /// </summary>
        /// <returns><c>true</c> if this instance is an authentication error; otherwise, <c>false</c>.</returns>
        /// <param name="pullStatus">The sync status.</param>
        public static bool IsAuthenticationError(DirectionalRepoSyncStatus pullStatus) =>
            pullStatus?.IsAuthenticationError() ?? false;
    }
}
