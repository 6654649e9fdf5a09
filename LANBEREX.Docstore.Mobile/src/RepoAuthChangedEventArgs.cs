/*
 * Event data holding an error, a flag marking it as an authorization error, and sync options.
 */
using System;

namespace LANBEREX.Docstore.Mobile
{
    public class RepoAuthChangedEventArgs : EventArgs
    {
        public Boolean IsAuthorizationError { get; set; }
        public Exception Error { get; set; }
        public RepositorySyncOptions SyncOptions { get; set; }
    }
}
