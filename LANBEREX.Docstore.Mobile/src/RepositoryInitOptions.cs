using System;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// Options for initializing a repository.
    /// localName = Name of your database (without file extension)
    /// serverUrl = Url to your Sync Gateway server database (ie. https://sync.example:4984/mydb)
    /// encryptionKey = Encryption key to use (if dealing with encrypted databases)
    /// </summary>
    public class RepositoryInitOptions
    {
        /// <summary>
        /// The database name without a file extension.
        /// </summary>
        public String LocalName { get; set; }

        public String ServerUrl { get; set; }

        /// <summary>
        /// Needed only when the database is encrypted.
        /// </summary>
        public String EncryptionKey { get; set; }
    }
}
