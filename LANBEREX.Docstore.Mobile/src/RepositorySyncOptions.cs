using System.Collections.Generic;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// Options for beginning a replication/sync.
    /// </summary>
    public abstract class RepositorySyncOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is continuous.
        /// </summary>
        /// <value><c>true</c> if this instance is continuous; otherwise, <c>false</c>.</value>
        public bool IsContinuous { get; set; }

        /// <summary>
        /// Gets or sets the channels.
        /// </summary>
        /// <value>The channels.</value>
        public IEnumerable<string> Channels { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositorySyncOptions"/> class.
        /// </summary>
        public RepositorySyncOptions() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositorySyncOptions"/> class.
        /// </summary>
        /// <param name="isContinuous">If set to <c>true</c> is continuous.</param>
        /// <param name="channels">The channels.</param>
        public RepositorySyncOptions(bool isContinuous,
                                     IEnumerable<string> channels)
        {
            // Channels keeps the caller's enumerable as given and does not enumerate it here. A
            // lazy or changing sequence is therefore read only when a consumer walks it, and null
            // is accepted.
            IsContinuous = isContinuous;
            Channels = channels;
        }
    }
}
