using System.Collections.Generic;

using LANBEREX.Docstore.Auth;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// Specifies options for cookie authentication to a replication endpoint.
    /// </summary>
    public class CookieAuthSyncOptions : RepositorySyncOptions
    {
        /// <summary>
        /// Gets or sets the session cookie.
        /// </summary>
        /// <value>The session cookie.</value>
        public SyncSessionCookie SessionCookie { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CookieAuthSyncOptions"/> class.
        /// </summary>
        public CookieAuthSyncOptions() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CookieAuthSyncOptions"/> class.
        /// </summary>
        /// <param name="sessionCookie">A #SyncSessionCookie instance containing the cookie name and value.</param>
        /// <param name="isContinuous">If set to <c>true</c> is continuous.</param>
        /// <param name="channels">The channels to which to sync.</param>
        public CookieAuthSyncOptions(SyncSessionCookie sessionCookie,
                                     bool isContinuous,
                                     IEnumerable<string> channels)
            : base(isContinuous, channels)
        {
            // The cookie is kept as given, with no null check. The options object refers to the
            // caller's SyncSessionCookie instance, so changes the caller makes to that instance
            // later will show up here.
            SessionCookie = sessionCookie;
        }
    }
}
