// Stand-in for Couchbase Lite's replicator (namespace Couchbase.Lite.Sync). The server is a folder
// named by a file:// URL, one JSON file a document ({"_id", "_rev", "_deleted", ...body}); any other
// URL can't be reached. It pulls the documents of the configured channels (all when none are given)
// and pushes every local change; a conflict goes to the deleted side, else the higher generation.
// A checkpoint file in the database folder keeps the revision last synced for each document, so a
// purged document comes back only when it changes on the server. Where the folder has a sessions/
// folder (the servers' stand-in writes it), a session cookie reads only the channels that its file
// sessions/ID.json lists, and nothing once that file is gone; other credentials are carried but not
// checked. Not Couchbase's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Couchbase.Lite.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Couchbase.Lite.Sync
{
    public interface IEndpoint { }

    public sealed class URLEndpoint : IEndpoint
    {
        public URLEndpoint(Uri url)
        {
            Url = url ?? throw new ArgumentNullException(nameof(url));
        }

        public Uri Url { get; }
    }

    public abstract class Authenticator { }

    public sealed class SessionAuthenticator : Authenticator
    {
        public SessionAuthenticator(string sessionID, string cookieName)
        {
            SessionID = sessionID;
            CookieName = cookieName;
        }

        public string SessionID { get; }

        public string CookieName { get; }
    }

    public sealed class BasicAuthenticator : Authenticator
    {
        public BasicAuthenticator(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; }

        public string Password { get; }
    }

    public enum ReplicatorType
    {
        PushAndPull,
        Push,
        Pull
    }

    public sealed class ReplicatorConfiguration
    {
        public ReplicatorConfiguration(Database database, IEndpoint target)
        {
            Database = database;
            Target = target;
        }

        public Database Database { get; }

        public IEndpoint Target { get; }

        public ReplicatorType ReplicatorType { get; set; } = ReplicatorType.PushAndPull;

        public bool Continuous { get; set; }

        public IList<string> Channels { get; set; }

        public Authenticator Authenticator { get; set; }
    }

    public enum ReplicatorActivityLevel
    {
        Stopped,
        Offline,
        Connecting,
        Idle,
        Busy
    }

    public struct ReplicatorProgress
    {
        public ulong Completed { get; internal set; }

        public ulong Total { get; internal set; }
    }

    public struct ReplicatorStatus
    {
        public ReplicatorActivityLevel Activity { get; internal set; }

        public ReplicatorProgress Progress { get; internal set; }

        public Exception Error { get; internal set; }
    }

    public sealed class ReplicatorStatusChangedEventArgs : EventArgs
    {
        internal ReplicatorStatusChangedEventArgs(ReplicatorStatus status)
        {
            Status = status;
        }

        public ReplicatorStatus Status { get; }
    }

    public sealed class ReplicatedDocument
    {
        internal ReplicatedDocument(string id, bool deleted)
        {
            Id = id;
            IsDeleted = deleted;
        }

        public string Id { get; }

        public bool IsDeleted { get; }
    }

    public sealed class DocumentReplicationEventArgs : EventArgs
    {
        internal DocumentReplicationEventArgs(bool isPush, IReadOnlyList<ReplicatedDocument> documents)
        {
            IsPush = isPush;
            Documents = documents;
        }

        public bool IsPush { get; }

        public IReadOnlyList<ReplicatedDocument> Documents { get; }
    }

    public sealed class Replicator : IDisposable
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);

        private readonly object _lock = new object();
        private readonly List<ListenerToken> _listeners = new List<ListenerToken>();
        private CancellationTokenSource _stop;
        private Task _run;
        private ReplicatorProgress _progress;

        public Replicator(ReplicatorConfiguration config)
        {
            // The configuration is kept as given, not copied, so setting its properties after
            // construction changes the passes that follow; Couchbase Lite's replicator works from
            // a read-only copy and throws if its configuration is changed.
            Config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public ReplicatorConfiguration Config { get; }

        public ReplicatorStatus Status { get; private set; }

        public ListenerToken AddChangeListener(EventHandler<ReplicatorStatusChangedEventArgs> handler) => Add(handler);

        public ListenerToken AddDocumentReplicationListener(EventHandler<DocumentReplicationEventArgs> handler) => Add(handler);

        public void RemoveChangeListener(ListenerToken token)
        {
            lock (_listeners)
            {
                _listeners.Remove(token);
            }
        }

        public void Start()
        {
            lock (_lock)
            {
                if (_run != null && !_run.IsCompleted)
                {
                    return;
                }
                _stop = new CancellationTokenSource();
                var stop = _stop.Token;
                _run = Task.Run(() => Run(stop));
            }
        }

        /// <summary>
        /// Asks the replicator to stop; the Stopped status follows.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                _stop?.Cancel();
            }
        }

        public void Dispose() => Stop();

        private ListenerToken Add(Delegate handler)
        {
            var token = new ListenerToken(handler);
            lock (_listeners)
            {
                _listeners.Add(token);
            }
            return token;
        }

        private void Run(CancellationToken stop)
        {
            var database = Config.Database;
            using var wake = new SemaphoreSlim(0);
            Action<IReadOnlyList<string>> onChange = ids => wake.Release();
            database.Changed += onChange;
            Exception error = null;
            try
            {
                SetStatus(ReplicatorActivityLevel.Connecting, null);
                for (var first = true; !stop.IsCancellationRequested; first = false)
                {
                    try
                    {
                        var worked = Pass(ServerFolder(), stop);
                        error = null;
                        if (Config.Continuous && (worked || first))
                        {
                            SetStatus(ReplicatorActivityLevel.Idle, null);
                        }
                    }
                    catch (Exception ex) when (!(ex is OperationCanceledException))
                    {
                        error = ex;
                        Database.Log.Write(LogLevel.Error, LogDomain.Replicator, ex.Message);
                        if (Config.Continuous)
                        {
                            SetStatus(ReplicatorActivityLevel.Offline, ex);
                        }
                    }
                    if (!Config.Continuous)
                    {
                        break;
                    }
                    // A continuous replicator here polls: it runs another pass when a local change
                    // releases the semaphore or after PollInterval, whichever comes first. So a
                    // change made on the server side shows up only at the next pass, never pushed
                    // to it.
                    wake.Wait(PollInterval, stop);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                database.Changed -= onChange;
                SetStatus(ReplicatorActivityLevel.Stopped, error);
            }
        }

        private string ServerFolder()
        {
            var url = ((URLEndpoint)Config.Target).Url;
            if (!url.IsFile || !Directory.Exists(url.LocalPath))
            {
                throw new CouchbaseLiteException(CouchbaseLiteError.HostUnreachable, "Cannot reach the sync server");
            }
            return url.LocalPath;
        }

        /// <summary>
        /// One pull then one push; true when any document moved.
        /// </summary>
        private bool Pass(string folder, CancellationToken stop)
        {
            var database = Config.Database;
            var checkpointFile = Path.Combine(database.Path,
                "checkpoint-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(folder))).Substring(0, 16));
            var checkpoint = File.Exists(checkpointFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(checkpointFile))
                : new Dictionary<string, string>();
            var checkpointChanged = false;
            var local = database.Snapshot().ToDictionary(d => d.Id);
            var channels = Config.Channels?.Where(c => c != null).ToList() ?? new List<string>();
            var readable = ReadableChannels(folder);
            if (readable != null)
            {
                channels = channels.Count > 0 ? channels.Intersect(readable).ToList() : readable;
            }
            var push = Config.ReplicatorType != ReplicatorType.Pull;
            var pull = Config.ReplicatorType != ReplicatorType.Push;

            var pulled = new List<ReplicatedDocument>();
            foreach (var remote in pull ? Directory.GetFiles(folder, "*.json").Select(ReadServerDocument) : Enumerable.Empty<StoredDocument>())
            {
                stop.ThrowIfCancellationRequested();
                local.TryGetValue(remote.Id, out var mine);
                var synced = checkpoint.GetValueOrDefault(remote.Id);
                if (synced == remote.RevisionID ||
                    ((channels.Count > 0 || readable != null) && (remote.Deleted ? mine == null : !ChannelsOf(remote).Intersect(channels).Any())))
                {
                    continue;
                }
                if (mine == null || mine.RevisionID == synced || mine.RevisionID == remote.RevisionID || Wins(remote, mine))
                {
                    var changes = mine?.RevisionID != remote.RevisionID && (mine != null || !remote.Deleted);
                    if (changes && !database.PutRevision(remote.Id, mine?.RevisionID, remote.RevisionID, remote.Deleted, remote.Body))
                    {
                        continue;
                    }
                    checkpoint[remote.Id] = remote.RevisionID;
                    checkpointChanged = true;
                    if (changes)
                    {
                        pulled.Add(new ReplicatedDocument(remote.Id, remote.Deleted));
                    }
                }
                else if (push)
                {
                    // The local revision wins: it goes on as a child of the server's revision.
                    var revision = $"{Math.Max(mine.Generation, remote.Generation) + 1}-{Guid.NewGuid():N}";
                    if (database.PutRevision(mine.Id, mine.RevisionID, revision, mine.Deleted, mine.Body))
                    {
                        checkpoint[remote.Id] = remote.RevisionID;
                        checkpointChanged = true;
                    }
                }
            }

            var pushed = new List<ReplicatedDocument>();
            foreach (var mine in push ? database.Snapshot() : new List<StoredDocument>())
            {
                stop.ThrowIfCancellationRequested();
                var synced = checkpoint.GetValueOrDefault(mine.Id);
                var serverFile = Path.Combine(folder, StoredDocument.FileName(mine.Id));
                if (synced == mine.RevisionID ||
                    (File.Exists(serverFile) && ReadServerDocument(serverFile).RevisionID != synced))
                {
                    continue;
                }
                if (!mine.Deleted || File.Exists(serverFile))
                {
                    var body = mine.Deleted ? new Dictionary<string, object>() : new Dictionary<string, object>(mine.Body);
                    body["_id"] = mine.Id;
                    body["_rev"] = mine.RevisionID;
                    if (mine.Deleted)
                    {
                        body["_deleted"] = true;
                    }
                    Json.WriteFile(serverFile, JsonConvert.SerializeObject(body));
                    pushed.Add(new ReplicatedDocument(mine.Id, mine.Deleted));
                }
                checkpoint[mine.Id] = mine.RevisionID;
                checkpointChanged = true;
            }

            if (checkpointChanged)
            {
                Json.WriteFile(checkpointFile, JsonConvert.SerializeObject(checkpoint));
            }
            var moved = pulled.Count + pushed.Count;
            if (moved == 0)
            {
                return false;
            }
            Database.Log.Write(LogLevel.Info, LogDomain.Replicator, $"Pulled {pulled.Count} and pushed {pushed.Count} documents");
            Notify(false, pulled);
            Notify(true, pushed);
            _progress.Total += (ulong)moved;
            _progress.Completed += (ulong)moved;
            SetStatus(ReplicatorActivityLevel.Busy, null);
            return true;
        }

        /// <summary>
        /// The channels the server lets the session's user read, none for a session it has ended; null
        /// when the server keeps no sessions.
        /// </summary>
        private List<string> ReadableChannels(string folder)
        {
            var sessions = Path.Combine(folder, "sessions");
            if (!(Config.Authenticator is SessionAuthenticator session) || !Directory.Exists(sessions))
            {
                return null;
            }
            var file = Path.Combine(sessions, session.SessionID + ".json");
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file))["channels"].ToObject<List<string>>() : new List<string>();
        }

        /// <summary>
        /// The deleted side wins, else the higher generation, else the greater revision id.
        /// </summary>
        private static bool Wins(StoredDocument remote, StoredDocument mine)
        {
            if (remote.Deleted != mine.Deleted)
            {
                return remote.Deleted;
            }
            return remote.Generation != mine.Generation
                ? remote.Generation > mine.Generation
                : string.CompareOrdinal(remote.RevisionID, mine.RevisionID) > 0;
        }

        /// <summary>
        /// Only a top-level channels array in the body puts a document in channels, and only its
        /// string items count; no sync function runs to assign them.
        /// </summary>
        private static IEnumerable<string> ChannelsOf(StoredDocument document) =>
            document.Body.TryGetValue("channels", out var channels) && channels is List<object> list
                ? list.OfType<string>()
                : Enumerable.Empty<string>();

        private static StoredDocument ReadServerDocument(string file)
        {
            var text = File.ReadAllText(file);
            var body = (Dictionary<string, object>)Json.ToPlain(Json.Parse(text));
            body.TryGetValue("_rev", out var revision);
            body.TryGetValue("_deleted", out var deleted);
            body.Remove("_rev");
            body.Remove("_deleted");
            var id = body.TryGetValue("_id", out var given) && given is string s
                ? s
                : Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(file));
            return new StoredDocument
            {
                Id = id,
                // A document written by hand without a revision gets one from its content.
                RevisionID = revision as string ?? "1-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).Substring(0, 32),
                Deleted = deleted is true,
                Body = body
            };
        }

        private void SetStatus(ReplicatorActivityLevel activity, Exception error)
        {
            Status = new ReplicatorStatus { Activity = activity, Progress = _progress, Error = error };
            var args = new ReplicatorStatusChangedEventArgs(Status);
            foreach (var handler in Handlers<EventHandler<ReplicatorStatusChangedEventArgs>>())
            {
                Invoke(() => handler(this, args));
            }
        }

        private void Notify(bool isPush, List<ReplicatedDocument> documents)
        {
            if (documents.Count == 0)
            {
                return;
            }
            var args = new DocumentReplicationEventArgs(isPush, documents);
            foreach (var handler in Handlers<EventHandler<DocumentReplicationEventArgs>>())
            {
                Invoke(() => handler(this, args));
            }
        }

        private List<T> Handlers<T>() where T : Delegate
        {
            lock (_listeners)
            {
                return _listeners.Select(l => l.Handler).OfType<T>().ToList();
            }
        }

        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Database.Log.Write(LogLevel.Error, LogDomain.Replicator, "A replicator listener failed: " + ex.Message);
            }
        }
    }
}
