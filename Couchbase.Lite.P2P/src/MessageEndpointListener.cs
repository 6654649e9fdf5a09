using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Couchbase.Lite.Internal.Logging;
using Couchbase.Lite.Internal.P2P;
using Couchbase.Lite.Support;
using Couchbase.Lite.Sync;
using Couchbase.Lite.Util;
using JetBrains.Annotations;
using LiteCore.Interop;

namespace Couchbase.Lite.P2P
{
    /// <summary>
    /// A message endpoint listener is used to create passive replicators that can accept remote connections.
    /// </summary>
    /// 
    /// <remarks>
    /// Note the error handling that happens as a result of connection errors (e.g. offline, wrong address, 
    /// BLE unavailable, etc.) happens outside of the replication framework and involves analyzing the returned  
    /// errors and restarting the replication after the issue is addressed.
    /// <para/>
    /// There is no direct support for Bonjour as a discovery framework unless the application is able to abstract
    /// the API.
    /// <para/>
    /// There is no support for back-off/retry in the framework. Once the replication stops the failing error
    /// must be analyzed and the replication restarted. Back-off/retry is usually not applicable in a 
    /// peer-to-peer scenario.
    /// </remarks>
    public sealed class MessageEndpointListener : IStoppable
    {
        #region Constants

        private const string NoConflictsKey = "noIncomingConflicts";
        private const string Tag = nameof(MessageEndpointListener);

        #endregion

        /// <summary>
        /// Held in a static field so the delegate whose function pointer is handed to native code
        /// is never garbage collected while replicators can still call back through it.
        /// </summary>
        private static readonly unsafe C4ReplicatorStatusChangedCallback _StatusChanged = StatusChanged;

        [NotNull]
        private readonly MessageEndpointListenerConfiguration _config;

        #region Properties

        /// <summary>
        /// Gets the currently active connections
        /// </summary>
        public IReadOnlyCollection<IMessageEndpointConnection> Connections
        {
            get
            {
                // Returns a copy of the dictionary's values taken under the lock, so the caller
                // can enumerate it while replicators start or stop.
                return _threadSafety.DoLocked(() => _replicators.Values.ToList());
            }
        }

        #endregion

        #region Variables

        [NotNull]
        private readonly Event<MessageEndpointListenerChangedEventArgs>
            _changed = new Event<MessageEndpointListenerChangedEventArgs>();

        [NotNull] 
        private readonly Dictionary<long, IMessageEndpointConnection> _replicators =
            new Dictionary<long, IMessageEndpointConnection>();
        [NotNull]
        private readonly ThreadSafety _threadSafety = new ThreadSafety();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new MessageEndpointListener
        /// </summary>
        /// <param name="config">The configuration to use for the replicator</param>
        public MessageEndpointListener([NotNull]MessageEndpointListenerConfiguration config)
        {
            _config = config;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Accepts an incoming connection
        /// </summary>
        /// <param name="connection">The API exposed platform specifically for this purpose</param>
        public unsafe void Accept([NotNull]IMessageEndpointConnection connection)
        {
            // The socket wraps the app-supplied transport; the native replicator is only created
            // after the connection's Open task completes, whatever its outcome.
            var socket = new CouchbaseSocket(connection, _config.ProtocolType);
            connection.Open(socket).ContinueWith(t =>
            {
                var status = new C4ReplicatorStatus();
                // Incoming replications are configured to refuse conflicting revisions pushed by
                // the peer.
                var optionsDict = new Dictionary<string, object> {
                    [NoConflictsKey] = true
                };

                // The options are Fleece-encoded because the native replicator parameters take the
                // options dictionary only in that form.
                FLSliceResult options = FLSliceExtensions.FLEncode(optionsDict);
                var parameters = new C4ReplicatorParameters
                {
                    optionsDictFleece = (FLSlice)options,
                    push = C4ReplicatorMode.Passive,
                    pull = C4ReplicatorMode.Passive,
                    callbackContext = ((IntPtr) GCHandle.Alloc(this)).ToPointer(),
                    onStatusChanged = Marshal.GetFunctionPointerForDelegate<C4ReplicatorStatusChangedCallback>(_StatusChanged)
                };

                _threadSafety.DoLocked(() =>
                {
                    var localDbErr = new C4Error();
                    // Creation and registration happen under the same lock as StatusChanged, so a
                    // status callback cannot look up the replicator before it is in the
                    // dictionary.
                    var nativeRepl = Native.c4repl_newWithSocket(_config.Database.c4db, socket.C4Socket, parameters, &localDbErr);
                    if (nativeRepl != null && localDbErr.code == 0) {
                        Native.c4repl_start(nativeRepl, false);
                        // The listener registers with the database only when going from zero to
                        // one active replicator, and StatusChanged unregisters it when the count
                        // drops back to zero.
                        if (_replicators.Count == 0) {
                            _config.Database.AddActiveStoppable(this);
                        }

                        // Keyed by the native pointer value, which is how StatusChanged finds the
                        // connection again from the replicator pointer it receives.
                        _replicators[(long)nativeRepl] = connection;
                        status = Native.c4repl_getStatus(nativeRepl);
                    } else {
                        // On failure a synthetic Stopped status carries the creation error so
                        // listeners still get one event for this connection.
                        status = new C4ReplicatorStatus
                        {
                            error = localDbErr,
                            level = C4ReplicatorActivityLevel.Stopped,
                            progress = new C4Progress()
                        };
                    }
                });
                // Fired outside the lock so handlers that call back into the listener cannot
                // deadlock against it.
                _changed.Fire(this, new MessageEndpointListenerChangedEventArgs(connection, status));
            });
        }


        /// <summary>
        /// Adds a change listener to listen on future changes on this object.
        /// </summary>
        /// <param name="handler">The handler called when a change occurs</param>
        /// <returns>A token that must be held by the caller to continue listening and removed
        /// when no longer listening.</returns>
        [NotNull]
        public ListenerToken AddChangeListener([NotNull]EventHandler<MessageEndpointListenerChangedEventArgs> handler)
        {
            return AddChangeListener(null, handler);
        }

        /// <summary>
        /// Adds a change listener to listen on future changes on this object.
        /// </summary>
        /// <param name="scheduler">The task scheduler for the task on which the handler will be called.</param>
        /// <param name="handler">The handler called when a change occurs</param>
        /// <returns>A token that must be held by the caller to continue listening and removed
        /// when no longer listening.</returns>
        [NotNull]
        public ListenerToken AddChangeListener([CanBeNull]TaskScheduler scheduler,
            [NotNull]EventHandler<MessageEndpointListenerChangedEventArgs> handler)
        {
            var token = new CouchbaseEventHandler<MessageEndpointListenerChangedEventArgs>(handler, scheduler);
            _changed.Add(token);
            // The returned token must be passed to RemoveChangeListener to stop receiving events.
            return new ListenerToken(token, "repl_host");
        }

        /// <summary>
        /// Closes the given incoming connection.
        /// </summary>
        public unsafe void Close(IMessageEndpointConnection connection)
        {
            _threadSafety.DoLocked(() =>
            {
                // A connection that was never registered or already removed yields the default
                // pair with key 0, and nothing is stopped.
                var kvp = _replicators.FirstOrDefault(x => x.Value == connection);
                if (kvp.Key != 0L) {
                    // Stopping is asynchronous; removal and freeing happen later in StatusChanged
                    // when the Stopped status arrives.
                    Native.c4repl_stop((C4Replicator*)kvp.Key);
                }
            });
        }

        /// <summary>
        /// Closes down the listener and forces all active incoming connections to close.
        /// </summary>
        public unsafe void CloseAll()
        {
            _threadSafety.DoLocked(() =>
            {
                // Entries are not removed here, so enumerating the keys while stopping is fine;
                // removal happens in the status callback.
                foreach (var replicator in _replicators.Keys) {
                    Native.c4repl_stop((C4Replicator*)replicator);
                }
            });

        }


        /// <summary>
        /// Removes the change listener represented by the given token.
        /// </summary>
        /// <param name="token">The token returned when adding the listener.</param>
        public void RemoveChangeListener([NotNull]ListenerToken token)
        {
            _changed.Remove(token);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Entry point called by native code; the context is the GCHandle allocated in Accept,
        /// which resolves back to the owning listener.
        /// </summary>
        private static unsafe void StatusChanged(C4Replicator* replicator, C4ReplicatorStatus replicatorState, void* context)
        {
            var handle = GCHandle.FromIntPtr((IntPtr) context);
            var thisObj = handle.Target as MessageEndpointListener;
            thisObj.StatusChanged(replicator, replicatorState, handle);
        }

        private unsafe void StatusChanged(C4Replicator* replicator, C4ReplicatorStatus replicatorState, GCHandle selfHandle)
        {
            IMessageEndpointConnection connection = null;
            _threadSafety.DoLocked(() =>
            {
                // A replicator missing from the dictionary means it failed to register or was
                // already handled, so the event is dropped.
                var replKey = (long)replicator;
                if (!_replicators.TryGetValue(replKey, out connection)) {
                    WriteLog.To.Sync.W(Tag, "Unable to find connection to match replicator, giving up StatusChanged callback...");
                    return;
                }

                // A Stopped replicator leaves the active set right away so Connections no longer
                // reports it.
                if (replicatorState.level == C4ReplicatorActivityLevel.Stopped) {
                    _replicators.Remove(replKey);
                    if (_replicators.Count == 0) {
                        _config.Database.RemoveActiveStoppable(this);
                    }
                }

            });
            _changed.Fire(this, new MessageEndpointListenerChangedEventArgs(connection, replicatorState));
            // Freeing happens only after the event fires so handlers get the final status, and
            // only for replicators that were found, which prevents a double free.
            if (connection != null && replicatorState.level == C4ReplicatorActivityLevel.Stopped) {
                // Ensure that no stops or statuses are attempted after free
                _threadSafety.DoLocked(() =>
                {
                    
                    Native.c4repl_free(replicator);
                    replicator = (C4Replicator*) 0;
                    selfHandle.Free();
                });
            }
        }

        #endregion


        /// <summary>
        /// Closes down the listener and forces all active incoming connections to close (synonymous with CloseAll).
        /// </summary>
        public void Stop()
        {
            CloseAll();
        }

        /// <summary>
        /// Outputs this <see cref="MessageEndpointListener"/> as a <see cref="String"/>
        /// </summary>
        /// <returns>This object as a <see cref="String"/></returns>
        public override string ToString()
        {
            return $"{nameof(MessageEndpointListener)} on {_config.Database}";
        }
    }

    /// <summary>
    /// Event arguments holding information about a change that occurred in a message endpoint listener
    /// </summary>
    public sealed class MessageEndpointListenerChangedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the connection that had a change happen
        /// </summary>
        [NotNull]
        public IMessageEndpointConnection Connection { get; }

        /// <summary>
        /// Gets the replicator status representing the state of the replicator
        /// </summary>
        public ReplicatorStatus Status { get; }

        #endregion

        #region Constructors

        internal MessageEndpointListenerChangedEventArgs([NotNull]IMessageEndpointConnection connection, C4ReplicatorStatus status)
        {
            Connection = connection;
            // A zero error code means no error, so Status carries null instead of an exception.
            Status = new ReplicatorStatus((ReplicatorActivityLevel)status.level, new ReplicatorProgress(status.progress.unitsCompleted, status.progress.unitsTotal), status.error.code == 0 ? null : CouchbaseException.Create(status.error));
        }

        #endregion
    }

    /// <summary>
    /// Configuration for a local listener for peer-to-peer replication
    /// </summary>
    public sealed class MessageEndpointListenerConfiguration
    {
        #region Properties

        /// <summary>
        /// Gets the database to listen to changes
        /// </summary>
        [NotNull]
        public Database Database { get; }

        /// <summary>
        /// Gets the type of listener being created
        /// </summary>
        public ProtocolType ProtocolType { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new isntance of the <see cref="MessageEndpointListenerConfiguration"/> class.
        /// </summary>
        /// <param name="database">The database to listen to changes</param>
        /// <param name="protocolType">The type of listener being created</param>
        public MessageEndpointListenerConfiguration([NotNull]Database database, ProtocolType protocolType)
        {
            Database = database;
            ProtocolType = protocolType;
        }

        #endregion
    }
}
