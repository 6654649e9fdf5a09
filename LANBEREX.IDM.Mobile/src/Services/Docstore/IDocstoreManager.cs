using System;
using System.Threading.Tasks;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Mobile;

namespace LANBEREX.IDM.Mobile.Services.Docstore
{
    /// <summary>
    /// Owns the local document database and its sync sessions with the server.
    /// </summary>
    public interface IDocstoreManager
    {
        bool IsInitialized();

        /// <summary>
        /// The encryption key secures the local database, so the same key has to be given each time
        /// the same database is opened.
        /// </summary>
        Task<bool> Initialize(string name, string encryptionKey);

        /// <summary>
        /// Returns whether the reset worked, so callers can tell when the store is still in its old
        /// state.
        /// </summary>
        bool Reset();

        /// <summary>
        /// Simple application level configuration for standard sync-sessions
        /// Config will include http auth as well as box-level separation of supported syncgateway "channels"
        /// Reference: http://developer.couchbase.com/mobile/develop/guides/sync-gateway/channels/index.html
        /// </summary>
        void ConfigureChannelsForSave(string userId, string username, params string[] other);

        /// <summary>
        /// Are we currently logged in
        /// </summary>
        bool IsLoggedIn();

        /// <summary>
        /// Starts sync explicitly with a new session cookie
        /// </summary>
        bool StartSync(SyncSessionCookie cookie, bool doTwoStageSync);

        IRepositoryService RepoInstance { get; }

        SyncSessionCookie Cookie { get; }

        /// <summary>
        /// The slim and full sync start and end times are recorded separately because StartSync can
        /// run in two stages.
        /// </summary>
        DateTimeOffset? SlimSyncStart { get; }

        DateTimeOffset? SlimSyncEnd { get; }

        DateTimeOffset? SyncStart { get; }

        DateTimeOffset? SyncEnd { get; }

        /// <summary>
        /// Explicitly stops docstore sync. Does not log out.
        /// </summary>
        void StopSync(bool pauseDocChangeListeners);

        /// <summary>
        /// Removes the local database on disk; anything not yet synced to the server is lost.
        /// </summary>
        void DeleteDatabaseFile();

        /// <summary>
        /// Fired once the first sync finishes, so screens that need server data can load.
        /// </summary>
        event EventHandler<EventArgs> FirstSyncCompleted;

        /// <summary>
        /// Tracked per username, so switching users shows the first-sync state again.
        /// </summary>
        bool IsFirstSyncCompleted(string username);

        /// <summary>
        /// Indicates that sync-session can no longer talk to the remote server because the token expired
        /// Will attempt to auto-refresh, but flags that we're on our way to full token refresh
        /// </summary>
        void OnSyncTokenExpired();

    }
}
