using System;
using System.Collections.Generic;
using System.Linq;

using Couchbase.Lite;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// A directional account repository sync status.
    /// </summary>
    public class DirectionalRepoSyncStatus
    {
        /// <summary>
        /// Gets or sets the direction on which this status applies.
        /// </summary>
        /// <value>The direction.</value>
        public SyncDirection Direction { get; set; }

        /// <summary>
        /// Gets or sets the sync state.
        /// </summary>
        /// <value>The sync state.</value>
        public DirectionalSyncState State { get; set; }

        /// <summary>
        /// Gets or sets the number of completed changes or documents syncgronized.
        /// </summary>
        /// <value>The completed count.</value>
        public ulong Completed { get; set; }

        /// <summary>
        /// Gets or sets the total amount (changes or documents) to be synchronized.
        /// </summary>
        /// <value>The total changes to be synchronized.</value>
        public ulong Total { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Exception"/> generated from details about any error that occurred during
        /// the sync (or will occur, if the sync is waiting to retry it).
        /// </summary>
        /// <value>The sync error information.</value>
        public Exception Error { get; set; }

        /// <summary>
        /// Gets or sets the channels on which this status applies.
        /// </summary>
        /// <value>The channels on which this status applies.</value>
        public List<string> Channels { get; set; }

        /// <summary>
        /// Gets the percent completed.
        /// </summary>
        /// <returns>The percent completed, from 0 to 100.</returns>
        public ulong PercentCompleted()
        {
            // Completion is checked first, so a Stopped or Waiting sync that is complete reports
            // 100 even when Completed * 100 / Total would round down or Total is 0.
            if (IsSyncCompleted())
            {
                return 100;
            }

            switch (State)
            {
                case DirectionalSyncState.Busy:
                case DirectionalSyncState.Waiting:
                case DirectionalSyncState.Stopped:
                    // Total is unsigned, so this guard only catches 0. It prevents a
                    // divide-by-zero.
                    if (Total <= 0) { return 0; }
                    // Integer division truncates. For example, 2 of 3 done gives 200 / 3 = 66.
                    // Completed * 100 can wrap for counts above about 1.8e17, and Completed larger
                    // than Total yields more than 100.
                    return (Completed * 100) / Total;
                // Offline and Connecting, and any later enum value, report 0 regardless of the
                // counters.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Determines whether this instance is sync completed.
        /// </summary>
        /// <returns><c>true</c> if this instance is sync completed; otherwise, <c>false</c>.</returns>
        public bool IsSyncCompleted()
        {
            switch (State)
            {
                case DirectionalSyncState.Busy:
                case DirectionalSyncState.Connecting:
                    return false;
                case DirectionalSyncState.Waiting:
                    // With both counts at 0, Waiting counts as complete because 0 >= 0.
                    return Completed >= Total;
                case DirectionalSyncState.Stopped:
                    // A Stopped sync with progress on both counters and no error counts as
                    // complete even when Completed is still below Total.
                    if (Total > 0 && Completed > 0 && Error == null)
                    {
                        // A max attempts of -1 must have been passed and we don't end in error, so the mechanism retried us
                        // until we were done. We'll consider this a complete. This is an instance where Waiting->Completed(Stopped)
                        // will not end with Waiting(Complete)
                        return true;
                    }
                    // A Stopped sync with an error, or with a zero counter, is complete only if
                    // Completed reached Total. Both at 0 therefore counts as complete.
                    return Completed >= Total;
                default:
                    // Offline, and any state added later, is never treated as complete.
                    return false;
            }
        }

        /// <summary>
        /// Determines whether this sync result is an authentication error.
        /// </summary>
        /// <returns><c>true</c> if this instance is an authentication error; otherwise, <c>false</c>.</returns>
        public bool IsAuthenticationError()
        {
            if (Error == null)
            {
                return false;
            }

            // A CouchbaseLiteException with HTTPAuthRequired is the direct signal. Any other
            // exception type makes the cast null, so the comparison is false.
            if ((Error as CouchbaseLiteException)?.Error == CouchbaseLiteError.HTTPAuthRequired)
            {
                return true;
            }

            // Fallback text match. It is case-sensitive, so "Unauthorized" does not match, and any
            // message containing "401" anywhere counts.
            if (Error.Message != null && (Error.Message.Contains("unauthorized") || Error.Message.Contains("401")))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Error may be null. The message is then omitted, giving for example "Busy: 5/10".
            string errorMessage = Error?.Message;
            return $"{State}: {Completed}/{Total}" + (errorMessage != null ? $" {errorMessage}" : "");
        }
    }
}
