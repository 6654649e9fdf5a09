using System;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using LANBEREX.Docstore.Logging;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// Wraps a live query listener. Pause drops the query, Resume builds a fresh one from the
    /// factory, and Deactivate releases the token so it can never be resumed.
    /// </summary>
    public class RepoChangeListenerToken
    {
        private EventHandler<QueryChangedEventArgs> _eventHandler;

        private Func<IQuery> _queryFactory;

        private ListenerToken CblToken { get; set; }

        private IQuery CblQuery { get; set; }

        public Boolean IsListening { get; private set; }

        /// <summary>
        /// Once deactivated, Resume always throws.
        /// </summary>
        public Boolean IsDeactivated => _eventHandler == null || _queryFactory == null;

        private readonly Object _lockObject = new Object();

        internal RepoChangeListenerToken(
            Func<IQuery> queryFactory, 
            EventHandler<QueryChangedEventArgs> eventHandler)
        {
            _queryFactory = queryFactory;
            _eventHandler = eventHandler;
            // The token starts listening as soon as it is built; failures are logged, not thrown,
            // so IsListening can be false afterwards.
            Resume();
        }

        /// <summary>
        /// The finalizer clears state without the lock and without removing the listener.
        /// </summary>
        ~RepoChangeListenerToken()
        {
            CblQuery?.Dispose();
            CblQuery = null;
            _eventHandler = null;
            _queryFactory = null;
            IsListening = false;
        }

        internal void Deactivate()
        {
            lock (_lockObject)
            {
                try
                {
                    // Removing the listener is attempted before disposal, and a failure is only
                    // logged so the cleanup below still runs.
                    CblQuery?.RemoveChangeListener(CblToken);
                }
                catch (Exception ex)
                {
                    DocstoreLogger.Error(Errors.Database.DisposeListenerTokenFailed, null, ex);
                }

                CblQuery?.Dispose();
                CblQuery = null;
                _eventHandler = null;
                _queryFactory = null;
                IsListening = false;
            }
        }

        /// <summary>
        /// Provides a way to manually stop data change updates from coming in
        /// WARNING: this will release the underlying query. 
        /// </summary>
        public void Pause()
        {
            lock (_lockObject)
            {
                try
                {
                    CblQuery?.RemoveChangeListener(CblToken);
                    // The query is dropped here, so Resume has to create a new one and results are
                    // evaluated again.
                    CblQuery = null;
                    IsListening = false;
                }
                catch (Exception ex)
                {
                    DocstoreLogger.Error(Errors.Database.PauseListenerTokenFailed, null, ex);
                }
            }
        }

        /// <summary>
        /// Provides a way to manually incoming data change updates once they've been 
        /// paused via RepoChangeListenerToken.Pause()
        /// NOTE: Akin to converting a CBL query from live to anylastic, this will evaluate query results on resumption.
        /// WARNING: this manufactures a new query to listen on (VIA the query factory)
        /// </summary>
        public void Resume()
        {
            lock (_lockObject)
            {
                if (_eventHandler == null || _queryFactory == null)
                {
                    throw new Exception("Cannot start a destroyed RepoChangeListenerToken");
                }

                // Calling Resume twice has no effect, so a second listener is never attached to
                // the same query.
                if (IsListening)
                {
                    return;
                }

                try
                {
                    CblQuery?.Dispose();
                    CblQuery = _queryFactory?.Invoke();

                    if (CblQuery == null)
                    {
                        // This is caught below and logged like any other failure, leaving
                        // IsListening false.
                        throw new ArgumentException("Null query factory provided");
                    }

                    // The listener is attached before Execute so that the first results reach the
                    // handler.
                    CblToken = CblQuery.AddChangeListener(_eventHandler);

                    CblQuery.Execute(); // "Live" query Async Query evaluation assigned to the query listener (eg: replacing I/O handler)

                    // This is set only after Execute succeeds, so a failed resume can be retried.
                    IsListening = true;
                }
                catch (Exception ex)
                {
                    DocstoreLogger.Error(Errors.Database.StartListenerTokenFailed, null, ex);
                }
            }
        }
    }
}
