using System.Collections.Generic;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// Specifies options for simple (and http basic) authentication to a replication endpoint.
    /// </summary>
    public class SimpleAuthSyncOptions : RepositorySyncOptions
    {
        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleAuthSyncOptions"/> class.
        /// </summary>
        public SimpleAuthSyncOptions() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleAuthSyncOptions"/> class.
        /// </summary>
        /// <param name="username">The username to use.</param>
        /// <param name="password">The password to use.</param>
        /// <param name="isContinuous">If set to <c>true</c> is continuous.</param>
        /// <param name="channels">The channels to which to sync.</param>
        public SimpleAuthSyncOptions(string username,
                                     string password,
                                     bool isContinuous,
                                     IEnumerable<string> channels)
            : base(isContinuous, channels)
        {
            // Username and password are stored as plain strings, with no null or empty check. Any
            // validation is left to whatever starts the sync with these options.
            UserName = username;
            Password = password;
        }
    }
}
