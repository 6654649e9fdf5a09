// Stand-in for Couchbase Lite .NET 2.x (namespace Couchbase.Lite): a Database kept as one JSON file a
// document in <directory>/<name>.cblite2/docs, with revisions, tombstones, purge and expiration. The
// encryption key is checked when the database opens but the files are not encrypted. Not Couchbase's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Couchbase.Lite.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Couchbase.Lite
{
    /// <summary>
    /// The errors this store raises.
    /// </summary>
    public enum CouchbaseLiteError
    {
        NotOpen,
        NotFound,
        NotADatabaseFile,
        HTTPAuthRequired,
        HostUnreachable
    }

    public class CouchbaseLiteException : Exception
    {
        public CouchbaseLiteException(CouchbaseLiteError error, string message) : base(message)
        {
            Error = error;
        }

        public CouchbaseLiteError Error { get; }
    }

    /// <summary>
    /// How a save treats a document that changed since it was read.
    /// </summary>
    public enum ConcurrencyControl
    {
        LastWriteWins,
        FailOnConflict
    }

    /// <summary>
    /// Handed back when a listener is added; give it back to remove the listener.
    /// </summary>
    public sealed class ListenerToken
    {
        internal ListenerToken(Delegate handler)
        {
            Handler = handler;
        }

        internal Delegate Handler { get; }
    }

    public sealed class EncryptionKey
    {
        public EncryptionKey(string password)
        {
            Hash = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
        }

        internal string Hash { get; }
    }

    public sealed class DatabaseConfiguration
    {
        /// <summary>
        /// Stand-in only: the folder of a configuration that names none; a platform's support
        /// package sets it (on Android, the app's files folder).
        /// </summary>
        public static string DefaultDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CouchbaseLite");

        public string Directory { get; set; } = DefaultDirectory;

        public EncryptionKey EncryptionKey { get; set; }
    }

    /// <summary>
    /// A saved revision of a document.
    /// </summary>
    public class Document
    {
        internal Document(string id, string revisionId, Dictionary<string, object> data)
        {
            Id = id;
            RevisionID = revisionId;
            Data = data;
        }

        public string Id { get; }

        public string RevisionID { get; internal set; }

        internal Dictionary<string, object> Data { get; set; }

        public Dictionary<string, object> ToDictionary() => Json.Copy(Data);

        public MutableDocument ToMutable() => new MutableDocument(Id, RevisionID, Json.Copy(Data));
    }

    public sealed class MutableDocument : Document
    {
        public MutableDocument(string id) : this(id ?? Guid.NewGuid().ToString("N"), null, new Dictionary<string, object>())
        {
        }

        internal MutableDocument(string id, string revisionId, Dictionary<string, object> data) : base(id, revisionId, data)
        {
        }

        public MutableDocument SetData(IDictionary<string, object> data)
        {
            Data = new Dictionary<string, object>(data);
            return this;
        }
    }

    public sealed class Database : IDisposable
    {
        public static readonly Log Log = new Log();

        private readonly object _lock = new object();
        private readonly Dictionary<string, StoredDocument> _docs = new Dictionary<string, StoredDocument>();
        private ulong _lastSequence;
        private bool _closed;

        /// <summary>
        /// Raised after documents change, with their ids; live queries and replicators listen to it.
        /// </summary>
        internal event Action<IReadOnlyList<string>> Changed;

        public Database(string name, DatabaseConfiguration configuration = null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Config = configuration ?? new DatabaseConfiguration();
            Path = PathOf(name, Config.Directory);
            System.IO.Directory.CreateDirectory(DocsPath);

            var keyFile = System.IO.Path.Combine(Path, "key");
            var hash = Config.EncryptionKey?.Hash ?? string.Empty;
            if (File.Exists(keyFile) && File.ReadAllText(keyFile) != hash)
            {
                throw new CouchbaseLiteException(CouchbaseLiteError.NotADatabaseFile, $"The key does not open database {name}");
            }
            File.WriteAllText(keyFile, hash);

            var now = DateTimeOffset.UtcNow;
            foreach (var file in System.IO.Directory.GetFiles(DocsPath, "*.json"))
            {
                var doc = StoredDocument.Read(file);
                if (doc.IsExpired(now))
                {
                    File.Delete(file);
                    continue;
                }
                _docs[doc.Id] = doc;
                _lastSequence = Math.Max(_lastSequence, doc.Sequence);
            }
            Log.Write(LogLevel.Info, LogDomain.Database, $"Opened database {name} with {_docs.Count} documents");
        }

        public string Name { get; }

        /// <summary>
        /// The database's folder.
        /// </summary>
        public string Path { get; }

        public DatabaseConfiguration Config { get; }

        private string DocsPath => System.IO.Path.Combine(Path, "docs");

        private static string PathOf(string name, string directory) =>
            System.IO.Path.Combine(directory ?? new DatabaseConfiguration().Directory, name + ".cblite2");

        public static bool Exists(string name, string directory) => System.IO.Directory.Exists(PathOf(name, directory));

        public static void Delete(string name, string directory)
        {
            var path = PathOf(name, directory);
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// The current revision, or null if the document is missing, deleted or expired.
        /// </summary>
        public Document GetDocument(string id)
        {
            lock (_lock)
            {
                CheckOpen();
                return _docs.TryGetValue(id, out var doc) && !doc.Deleted && !doc.IsExpired(DateTimeOffset.UtcNow)
                    ? new Document(doc.Id, doc.RevisionID, doc.Body)
                    : null;
            }
        }

        /// <summary>
        /// Last write wins: the document goes on top of the stored revision, whatever revision it was read from.
        /// </summary>
        public void Save(MutableDocument document)
        {
            Write(document, false, ConcurrencyControl.LastWriteWins);
        }

        /// <summary>
        /// With FailOnConflict, returns false when the stored revision is not the one the document was read from.
        /// </summary>
        public bool Save(MutableDocument document, ConcurrencyControl concurrencyControl)
        {
            return Write(document, false, concurrencyControl);
        }

        /// <summary>
        /// Replaces the document by a tombstone that replicates.
        /// </summary>
        public bool Delete(Document document, ConcurrencyControl concurrencyControl)
        {
            return Write(document, true, concurrencyControl);
        }

        private bool Write(Document document, bool deleted, ConcurrencyControl concurrencyControl)
        {
            StoredDocument stored;
            lock (_lock)
            {
                CheckOpen();
                _docs.TryGetValue(document.Id, out var current);
                if (concurrencyControl == ConcurrencyControl.FailOnConflict && current != null && !current.Deleted &&
                    current.RevisionID != document.RevisionID)
                {
                    return false;
                }
                var revision = $"{(current?.Generation ?? 0) + 1}-{Guid.NewGuid():N}";
                stored = Put(document.Id, revision, deleted, Json.Copy(document.Data), current?.Expiration);
                document.RevisionID = stored.RevisionID;
            }
            RaiseChanged(document.Id);
            return true;
        }

        /// <summary>
        /// Removes every trace of the document; nothing replicates.
        /// </summary>
        public void Purge(string docId)
        {
            lock (_lock)
            {
                CheckOpen();
                if (!_docs.Remove(docId))
                {
                    return;
                }
                File.Delete(System.IO.Path.Combine(DocsPath, StoredDocument.FileName(docId)));
            }
            RaiseChanged(docId);
        }

        /// <summary>
        /// After the expiration the document reads as missing and is purged when the database next opens.
        /// </summary>
        public bool SetDocumentExpiration(string docId, DateTimeOffset? expiration)
        {
            lock (_lock)
            {
                CheckOpen();
                if (!_docs.TryGetValue(docId, out var doc) || doc.Deleted)
                {
                    return false;
                }
                doc.Expiration = expiration?.ToUnixTimeMilliseconds();
                doc.Write(DocsPath);
            }
            RaiseChanged(docId);
            return true;
        }

        public void ChangeEncryptionKey(EncryptionKey key)
        {
            lock (_lock)
            {
                CheckOpen();
                Config.EncryptionKey = key;
                File.WriteAllText(System.IO.Path.Combine(Path, "key"), key?.Hash ?? string.Empty);
            }
        }

        public void Close()
        {
            lock (_lock)
            {
                _closed = true;
            }
        }

        public void Delete()
        {
            Close();
            Delete(Name, Config.Directory);
        }

        public void Dispose() => Close();

        private void CheckOpen()
        {
            if (_closed)
            {
                throw new CouchbaseLiteException(CouchbaseLiteError.NotOpen, $"Database {Name} is closed");
            }
        }

        private StoredDocument Put(string id, string revision, bool deleted, Dictionary<string, object> body, long? expiration)
        {
            var stored = new StoredDocument
            {
                Id = id,
                RevisionID = revision,
                Deleted = deleted,
                Sequence = ++_lastSequence,
                Expiration = deleted ? null : expiration,
                Body = deleted ? new Dictionary<string, object>() : body
            };
            _docs[id] = stored;
            stored.Write(DocsPath);
            return stored;
        }

        private void RaiseChanged(params string[] ids) => Changed?.Invoke(ids);

        /// <summary>
        /// Current revisions, tombstones included, expired documents left out.
        /// </summary>
        internal List<StoredDocument> Snapshot()
        {
            lock (_lock)
            {
                CheckOpen();
                var now = DateTimeOffset.UtcNow;
                return _docs.Values.Where(d => !d.IsExpired(now)).ToList();
            }
        }

        /// <summary>
        /// Stores a revision from replication, unless the document moved on from expectedRevision.
        /// </summary>
        internal bool PutRevision(string id, string expectedRevision, string revision, bool deleted, Dictionary<string, object> body)
        {
            lock (_lock)
            {
                CheckOpen();
                _docs.TryGetValue(id, out var current);
                if (current?.RevisionID != expectedRevision)
                {
                    return false;
                }
                Put(id, revision, deleted, body, current?.Expiration);
            }
            RaiseChanged(id);
            return true;
        }
    }

    /// <summary>
    /// One document as kept on disk: its current revision and metadata.
    /// </summary>
    internal sealed class StoredDocument
    {
        public string Id { get; set; }
        public string RevisionID { get; set; }
        public ulong Sequence { get; set; }
        public bool Deleted { get; set; }
        public long? Expiration { get; set; }
        public Dictionary<string, object> Body { get; set; }

        public int Generation => int.TryParse(RevisionID?.Split('-')[0], out var generation) ? generation : 0;

        public bool IsExpired(DateTimeOffset now) => Expiration.HasValue && Expiration.Value <= now.ToUnixTimeMilliseconds();

        public static string FileName(string id) => Uri.EscapeDataString(id) + ".json";

        public void Write(string folder) => Json.WriteFile(System.IO.Path.Combine(folder, FileName(Id)), JsonConvert.SerializeObject(this));

        public static StoredDocument Read(string file)
        {
            var o = (JObject)Json.Parse(File.ReadAllText(file));
            return new StoredDocument
            {
                Id = (string)o["Id"],
                RevisionID = (string)o["RevisionID"],
                Sequence = (ulong)o["Sequence"],
                Deleted = (bool)o["Deleted"],
                Expiration = (long?)o["Expiration"],
                Body = (Dictionary<string, object>)Json.ToPlain(o["Body"])
            };
        }
    }

    /// <summary>
    /// Document values as the store keeps them: dictionaries, lists, strings (dates as ISO 8601), long,
    /// double, bool and null.
    /// </summary>
    internal static class Json
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static JToken Parse(string json) => JsonConvert.DeserializeObject<JToken>(json, Settings);

        public static Dictionary<string, object> Copy(IDictionary<string, object> data) =>
            (Dictionary<string, object>)ToPlain(Parse(JsonConvert.SerializeObject(data ?? new Dictionary<string, object>())));

        public static object ToPlain(JToken token)
        {
            switch (token)
            {
                case JObject o:
                    return o.Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JArray a:
                    return a.Select(ToPlain).ToList();
                case JValue v:
                    return v.Value;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes through a temporary file so that a reader never sees half a document.
        /// </summary>
        public static void WriteFile(string path, string text)
        {
            var temporary = $"{path}.{Guid.NewGuid():N}.tmp";
            File.WriteAllText(temporary, text);
            File.Move(temporary, path, true);
        }
    }
}
