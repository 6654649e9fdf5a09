/*
 * Keeps an account's documents in a Couchbase Lite database and replicates them with a server.
 * Initialize opens the named database and must come first, because Db throws until it has run.
 * Saves fill in default channels, writers and creator, then raise DataChanged. Queries all go
 * through CreateQuery, and their rows become models through ToModel. StartSync keeps one
 * continuous replicator, whose status is stored in fields, written beside the database and raised
 * as events; documents pulled from the server raise DataChanged as external. _lock serializes
 * opening, deleting and closing the database, starting and stopping replication, and writing the
 * status file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Logging;
using LANBEREX.Docstore.Models;

using Couchbase.Lite;
using Couchbase.Lite.Query;
using Couchbase.Lite.Sync;

using Newtonsoft.Json;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// The account repository over a Couchbase Lite database. Documents are stored as the
    /// dictionaries of their models, queried by doc type and property, and replicated with the
    /// sync gateway named by the init options.
    /// </summary>
    public class RepositoryService : IRepositoryService
    {
        /// <summary>
        /// Attachments live inside the document body under this key, each as a dictionary of
        /// content_type and base64 data.
        /// </summary>
        private const string AttachmentsPropertyName = "_attachments";
        /// <summary>
        /// Key paths into the document body: createdOn is at the top level, and the goal start date
        /// is nested inside fhirobject.
        /// </summary>
        private const string CreatedOnPath = "createdOn";
        private const string GoalStartDatePath = "fhirobject.startDateTime";
        /// <summary>
        /// This file sits inside the database's own folder (db.Path), so deleting the database
        /// deletes it too.
        /// </summary>
        private const string SyncStatusFileName = "sync-status";

        private readonly object _lock = new object();
        private Database _db;
        /// <summary>
        /// Set only on copies made by GetThreadSafeCopy; a copy shares the open database and leaves
        /// it open when it is disposed.
        /// </summary>
        private bool _isCopy;
        private RepositoryInitOptions _initOptions;
        private Replicator _replicator;
        private Authenticator _authenticator;
        /// <summary>
        /// The last published sync status and the last successful sync time; ReadSyncStatus
        /// restores them on Initialize, and deleting the open store clears them.
        /// </summary>
        private DirectionalRepoSyncStatus _syncStatus;
        private DateTimeOffset? _lastSyncTime;
        /// <summary>
        /// Applied by ApplyDefaultMetaData to documents saved without their own channels, writers
        /// or creator.
        /// </summary>
        private List<string> _defaultChannels = new List<string>();
        private List<string> _defaultWriters = new List<string>();
        private string _defaultCreator;
        /// <summary>
        /// Doc types whose channel is the creator's id rather than the default channels.
        /// </summary>
        private List<string> _idmUserIdDocTypes = new List<string>();
        /// <summary>
        /// Listeners owned by this instance; listeners made for the server session are not kept
        /// here.
        /// </summary>
        private List<RepoChangeListenerToken> _listenerTokens = new List<RepoChangeListenerToken>();

        public event EventHandler<RepoChangedEventArgs> DataChanged;

        public event EventHandler<RepoAuthChangedEventArgs> AuthChanged;

        public event EventHandler<RepoSyncStatusChangedEventArgs> SyncStatusChanged;

        public RepositorySyncOptions SyncOptions { get; private set; }

        public bool IsDatabaseCloudSyncDisabled { get; private set; }

        public string SelectedCountry { get; set; }

        public bool IsLogoutCalledForRefreshToken { get; set; }

        /// <summary>
        /// Throws until Initialize succeeds. IsInitialized, GetDatabase and WriteSyncStatus read
        /// _db directly so that they can handle null.
        /// </summary>
        private Database Db => _db ?? throw new DocstoreException("The repository is not initialized");

        #region Local store

        /// <summary>
        /// Throws when the options or their LocalName are null, and returns false only when the
        /// database cannot be opened.
        /// </summary>
        public bool Initialize(RepositoryInitOptions initOptions)
        {
            if (initOptions?.LocalName == null)
            {
                throw new ArgumentNullException(nameof(initOptions));
            }

            lock (_lock)
            {
                // The same database is already open, so only the options are replaced; an
                // encryption key in them is recorded, not applied, which is what
                // ChangeEncryptionKey does.
                if (_db != null && _db.Name == initOptions.LocalName)
                {
                    _initOptions = initOptions;
                    return true;
                }

                // Stops sync, drops listeners and closes the previous database; Monitor locks are
                // re-entrant, so Dispose taking _lock again here does not block.
                Dispose();
                Database.Log.Custom = new BdCouchbaseLogger();
                // A null key opens or creates an unencrypted database.
                var config = new DatabaseConfiguration
                {
                    EncryptionKey = initOptions.EncryptionKey == null ? null : new EncryptionKey(initOptions.EncryptionKey)
                };
                try
                {
                    _db = OpenDatabase(initOptions.LocalName, config);
                }
                catch (Exception ex)
                {
                    DocstoreLogger.Error(Errors.Database.RecreateDatabaseFailure, null, ex);
                    // _db is null now, because Dispose cleared it, and _initOptions still holds
                    // the previous options.
                    return false;
                }

                _initOptions = initOptions;
                // Restores the status and the last sync time written beside this database by an
                // earlier run.
                ReadSyncStatus();
                return true;
            }
        }

        private static Database OpenDatabase(string name, DatabaseConfiguration config)
        {
            try
            {
                return new Database(name, config);
            }
            catch (CouchbaseLiteException ex) when (ex.Error == CouchbaseLiteError.NotADatabaseFile)
            {
                // The key no longer opens the file: it is reset, and the user's documents come
                // back from the server with the next sync.
                DocstoreLogger.Error(Errors.Database.OpenDatabaseFailure, null, ex);
                // The store in the default directory is deleted and created again empty; a second
                // failure goes up to Initialize, which logs it and returns false.
                Database.Delete(name, config.Directory);
                return new Database(name, config);
            }
        }

        public bool IsInitialized()
        {
            return _db != null;
        }

        /// <summary>
        /// Re-encrypts the open database with the new key, or removes encryption for null, and
        /// records the key on the options object passed to Initialize, which the caller also holds.
        /// </summary>
        public void ChangeEncryptionKey(string newkey)
        {
            lock (_lock)
            {
                Db.ChangeEncryptionKey(newkey == null ? null : new EncryptionKey(newkey));
                _initOptions.EncryptionKey = newkey;
            }
        }

        public void DeleteAndReinitializeLocalStore(bool forceInitialization = false)
        {
            var options = _initOptions;
            // Has to be read before deleting, because DeleteLocalStore sets _db to null; a store
            // that was not open is opened again only with forceInitialization.
            var wasInitialized = IsInitialized();

            DeleteLocalStore();

            if (options != null && (wasInitialized || forceInitialization))
            {
                Initialize(options);
            }
        }

        public void DeleteLocalStore(string fileName = null)
        {
            lock (_lock)
            {
                var name = fileName ?? _initOptions?.LocalName;
                // Three cases. With no name, or the open store's name, the open database is
                // deleted. With the name of another store, that store is deleted. With no name and
                // nothing ever opened, every store is deleted.
                if (_db != null && (fileName == null || fileName == _db.Name))
                {
                    // Replication and listeners are stopped before the deletion, since both work
                    // on this database.
                    StopSync();
                    RemoveAllDocumentChangeListeners();
                    _db.Delete();
                    _db = null;
                    // The status file lived in the deleted database folder, so in memory the
                    // status and time start empty as well.
                    _syncStatus = null;
                    _lastSyncTime = null;
                }
                else if (name != null)
                {
                    // A null directory means Couchbase Lite's default directory.
                    Database.Delete(name, null);
                }
                else
                {
                    // No store was ever named here: the stores of earlier users are deleted.
                    var directory = new DatabaseConfiguration().Directory;
                    if (Directory.Exists(directory))
                    {
                        foreach (var path in Directory.GetDirectories(directory, "*.cblite2"))
                        {
                            // Each store is a folder with the .cblite2 extension, and its name is
                            // the folder name without it: abc.cblite2 deletes the store abc.
                            Database.Delete(Path.GetFileNameWithoutExtension(path), directory);
                        }
                    }
                }
            }
        }

        public Database GetDatabase()
        {
            // Null before Initialize, where Db would throw.
            return _db;
        }

        public IRepositoryService GetThreadSafeCopy()
        {
            // A shallow copy shares the database, the lock, the replicator, the options and the
            // event subscribers present at copy time; only the listener list is new, so the copy's
            // listener calls do not touch the original's.
            var copy = (RepositoryService)MemberwiseClone();
            copy._isCopy = true;
            copy._listenerTokens = new List<RepoChangeListenerToken>();
            return copy;
        }

        public void Dispose()
        {
            lock (_lock)
            {
                // Replication and listeners stop before the database closes, since both use it.
                StopSync();
                RemoveAllDocumentChangeListeners();
                if (!_isCopy)
                {
                    _db?.Close();
                }
                _db = null;
            }
        }

        #endregion

        #region Default meta data

        public void SetDefaultMetaData(IEnumerable<string> channels, IEnumerable<string> writers, string userId)
        {
            // The sequences are copied, so later changes by the caller do not reach saved
            // documents; null gives an empty list.
            _defaultChannels = channels?.ToList() ?? new List<string>();
            _defaultWriters = writers?.ToList() ?? new List<string>();
            _defaultCreator = userId;
        }

        public List<string> GetDefaultChannels()
        {
            // A copy is returned, so callers cannot change the defaults through it.
            return _defaultChannels.ToList();
        }

        public List<string> GetDefaultWriters()
        {
            return _defaultWriters.ToList();
        }

        public string GetDefaultCreatorModifier()
        {
            return _defaultCreator;
        }

        public void InitializeIdmUserIdDocTypes(List<string> idmUserIdChannelDocTypes)
        {
            // Kept as given, unlike the lists copied in SetDefaultMetaData; the doc type match
            // below ignores case.
            _idmUserIdDocTypes = idmUserIdChannelDocTypes ?? new List<string>();
        }

        /// <summary>
        /// Documents without channels get the default ones; the doc types kept in the idm user id
        /// channel get that channel instead.
        /// </summary>
        private void ApplyDefaultMetaData(DocBaseModel value)
        {
            if (value.Channels == null || !value.Channels.Any())
            {
                var isIdmUserIdDocType = _idmUserIdDocTypes.Any(t => string.Equals(t, value.DocType, StringComparison.OrdinalIgnoreCase));
                // With doc type goal listed and creator u1, the channels become [u1]; with no
                // creator known, or a type not listed, they become a copy of the default channels.
                value.Channels = isIdmUserIdDocType && _defaultCreator != null
                    ? new List<string> { _defaultCreator }
                    : _defaultChannels.ToList();
            }
            if (value.Writers == null || !value.Writers.Any())
            {
                value.Writers = _defaultWriters.ToList();
            }
            // An existing creator and creation time are kept, so saving again does not change
            // them, while ModifiedOn is set to the current time on every save.
            value.Creator = value.Creator ?? _defaultCreator;
            value.CreatedOn = value.CreatedOn ?? DateTimeOffset.Now;
            if (_defaultCreator != null)
            {
                // Modify is called only when a creator is known.
                value.Modify(_defaultCreator);
            }
            value.ModifiedOn = DateTimeOffset.Now;
        }

        #endregion

        #region Save, get, delete

        public bool Save<T>(T value) where T : DocBaseModel, new()
        {
            return Save(value, true);
        }

        public Task<bool> SaveAsync<T>(T value) where T : DocBaseModel, new()
        {
            // Runs the save on a thread pool thread; DataChanged is raised on that thread.
            return Task.Run(() => Save(value));
        }

        /// <summary>
        /// Last write wins, as Couchbase Lite's Save without a concurrency control: the value goes
        /// on top of the stored revision, whatever revision it was read at.
        /// </summary>
        public bool Save<T>(T value, bool useDefaultMetaData) where T : DocBaseModel, new()
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // Read first, so an uninitialized repository throws before the value's metadata is
            // changed.
            var db = Db;
            if (useDefaultMetaData)
            {
                ApplyDefaultMetaData(value);
            }

            var existing = value.Id == null ? null : db.GetDocument(value.Id);
            // A value without a stored document becomes a new document with the value's id, or
            // with an id Couchbase Lite makes when it has none; that id is copied back onto the
            // value.
            var document = existing?.ToMutable() ?? new MutableDocument(value.Id);
            value.Id = document.Id;
            var data = value.ToJsonDictionary();
            // The revision is the store's own; attachments stay with the document.
            data.Remove("_rev");
            // The revision belongs to the store and would otherwise be saved as a plain property
            // of the body.
            data.Remove("rev");
            // SetData replaces the whole body, so the stored attachments are copied over whatever
            // the model's dictionary holds; a save never drops or changes attachments.
            if (existing != null && existing.ToDictionary().TryGetValue(AttachmentsPropertyName, out var attachments))
            {
                data[AttachmentsPropertyName] = attachments;
            }

            db.Save(document.SetData(data));
            // The new revision goes back on the value, so a later conflict check or delete sees
            // the current revision.
            value.Rev = document.RevisionID;
            // Raised on the saving thread with IsExternal false; replication raises its own
            // DataChanged.
            RaiseDataChanged(value.Id);
            return true;
        }

        public Task<bool> SaveBatchAsync<T>(List<T> values) where T : DocBaseModel, new()
        {
            // Runs with default metadata and with the conflict check on.
            return Task.Run(() => SaveBatch(values, true, true));
        }

        /// <summary>
        /// With failOnConflict, one value read at a revision the store has moved on from saves none
        /// and gives false; without it, every value is saved, the last write winning.
        /// </summary>
        public bool SaveBatch<T>(IEnumerable<T> values, bool useDefaultMetadata, bool failOnConflict) where T : DocBaseModel, new()
        {
            var db = Db;
            // Null values are skipped, and a null list saves nothing and returns true.
            var saves = (values ?? Enumerable.Empty<T>()).Where(v => v != null).ToList();
            // Every value is checked before any is saved, so a conflict leaves the store
            // unchanged; the saves then run one by one, and if one throws, those before it stay
            // saved.
            if (failOnConflict && saves.Any(v => IsConflict(db, v)))
            {
                return false;
            }

            saves.ForEach(v => Save(v, useDefaultMetadata));
            return true;
        }

        private static bool IsConflict(Database db, DocBaseModel value)
        {
            // A conflict needs an id, a revision and a stored document at another revision. A
            // value read at revision A while the store holds B conflicts; a value without a
            // revision, or one whose document is gone, does not.
            return value.Id != null && value.Rev != null && db.GetDocument(value.Id) is Document current && current.RevisionID != value.Rev;
        }

        /// <summary>
        /// The winner goes on top of the stored revision, whatever revision it was read at.
        /// </summary>
        public bool ResolveSaveConflict<T>(T winner, bool useDefaultMetaData = true) where T : DocBaseModel, new()
        {
            try
            {
                // A missing document leaves Rev null; any exception, including an uninitialized
                // repository, is logged and gives false.
                winner.Rev = Db.GetDocument(winner.Id)?.RevisionID;
                return Save(winner, useDefaultMetaData);
            }
            catch (Exception ex)
            {
                DocstoreLogger.Error(Errors.Database.SaveDocumentConflictFailure, null, ex);
                return false;
            }
        }

        /// <summary>
        /// Conflicts are resolved as documents replicate, so the store keeps no conflicting
        /// revisions.
        /// </summary>
        public Task<List<T>> GetConflictingRevisionsAsync<T>(string documentId) where T : DocBaseModel, new()
        {
            // Always an empty list.
            return Task.FromResult(new List<T>());
        }

        public Task<List<string>> DeleteAllConflictingRevisionsAsync(string documentId, string deleter)
        {
            return Task.FromResult(new List<string>());
        }

        /// <summary>
        /// The store keeps the current revision only.
        /// </summary>
        public List<string> GetRevisionHistory(string documentId)
        {
            var document = Db.GetDocument(documentId);
            // A missing document gives an empty history.
            return document == null ? new List<string>() : new List<string> { document.RevisionID };
        }

        public T Get<T>(string id) where T : DocBaseModel, new()
        {
            // A null id returns null without touching Db, so it does not throw even before
            // Initialize.
            var document = id == null ? null : Db.GetDocument(id);
            // A document that does not convert to T also gives null; ToModel logs the error.
            return document == null ? null : ToModel<T>(document.Id, document.RevisionID, document.ToDictionary());
        }

        public Task<T> GetAsync<T>(string id) where T : DocBaseModel, new()
        {
            return Task.Run(() => Get<T>(id));
        }

        public string GetJson(string documentId)
        {
            var document = Db.GetDocument(documentId);
            // Only the body is serialized; the id and revision are not part of it.
            return document == null ? null : JsonConvert.SerializeObject(document.ToDictionary());
        }

        public bool Delete<T>(T document, string deleter) where T : DocBaseModel, new()
        {
            // A missing model, id or stored document gives false without marking the model.
            var current = document?.Id == null ? null : Db.GetDocument(document.Id);
            if (current == null)
            {
                return false;
            }

            document.Delete(deleter);
            // The document just read is deleted with FailOnConflict, so a revision saved between
            // the read and the delete makes this return false; the model is only marked in memory
            // and is not saved.
            if (!Db.Delete(current, ConcurrencyControl.FailOnConflict))
            {
                return false;
            }
            RaiseDataChanged(document.Id);
            return true;
        }

        public Task<bool> DeleteAsync<T>(T document, string deleter) where T : DocBaseModel, new()
        {
            return Task.Run(() => Delete(document, deleter));
        }

        public Task<bool> SetExpiration(string id, DateTimeOffset expiration)
        {
            // Returns what Couchbase Lite reports; at that time the document is purged from the
            // local store.
            return Task.FromResult(Db.SetDocumentExpiration(id, expiration));
        }

        /// <summary>
        /// Purges the events whose id has the prefix and that were created before the maximum age.
        /// </summary>
        public Task DeleteAmplitudeEvents(string idPrefix, DateTimeOffset maximumAge)
        {
            return Task.Run(() =>
            {
                // Selects documents of any type created before maximumAge; the id prefix is
                // checked in memory on each row.
                using (var query = CreateQuery(Couchbase.Lite.Query.Expression.Property(CreatedOnPath)
                           .LessThan(Couchbase.Lite.Query.Expression.Date(maximumAge))))
                {
                    foreach (var row in query.Execute())
                    {
                        var id = (string)row.ToDictionary()["id"];
                        // With prefix amp, an id matches only when it starts with amp followed by
                        // DocBaseModel.IdSeparator, so ampx... does not.
                        if (id.StartsWith(idPrefix + DocBaseModel.IdSeparator, StringComparison.Ordinal))
                        {
                            // A purge removes the document locally without a deletion revision, so
                            // nothing is pushed to the server.
                            Db.Purge(id);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Only the reference lookup of the selected country is read; the other countries' are
        /// purged.
        /// </summary>
        public Task PurgeReferenceDoc()
        {
            return Task.Run(() =>
            {
                // Without a selected country nothing is purged.
                if (SelectedCountry == null)
                {
                    return;
                }
                // Lookups that fail to convert are dropped by ToModel, so they are never purged
                // here.
                foreach (var lookup in GetAllDocumentsOfType<ReferenceLookup>())
                {
                    if (lookup.Country != SelectedCountry)
                    {
                        Db.Purge(lookup.Id);
                    }
                }
            });
        }

        private void RaiseDataChanged(string id)
        {
            // Source is the local database name, which tells these changes apart from replicated
            // ones.
            DataChanged?.Invoke(this, new RepoChangedEventArgs
            {
                Changes = new List<RepoChange> { new RepoChange { DocumentId = id } },
                IsExternal = false,
                Source = _db?.Name
            });
        }

        #endregion

        #region Attachments

        public bool SaveAttachment<T>(T parent, string attachmentId, string mimeType, IEnumerable<byte> attachment) where T : DocBaseModel, new()
        {
            // Returns false when the parent is not stored; no DataChanged is raised for attachment
            // changes.
            var document = Db.GetDocument(parent.Id)?.ToMutable();
            if (document == null)
            {
                return false;
            }

            var data = document.ToDictionary();
            // The stored attachments are kept and extended; an attachment saved under an existing
            // id replaces it.
            var attachments = data.TryGetValue(AttachmentsPropertyName, out var existing) && existing is Dictionary<string, object> stored
                ? stored
                : new Dictionary<string, object>();
            attachments[attachmentId] = new Dictionary<string, object>
            {
                { "content_type", mimeType },
                { "data", Convert.ToBase64String(attachment.ToArray()) }
            };
            data[AttachmentsPropertyName] = attachments;

            // FailOnConflict makes a change saved since the read return false instead of being
            // overwritten.
            if (!Db.Save(document.SetData(data), ConcurrencyControl.FailOnConflict))
            {
                return false;
            }
            // The parent's revision is updated so its next save or conflict check sees the new
            // revision.
            parent.Rev = document.RevisionID;
            return true;
        }

        public bool SaveAttachment<T>(T parent, string attachmentId, string mimeType, Stream attachment) where T : DocBaseModel, new()
        {
            using (var bytes = new MemoryStream())
            {
                // The stream is read from its current position to the end, all into memory.
                attachment.CopyTo(bytes);
                return SaveAttachment(parent, attachmentId, mimeType, bytes.ToArray());
            }
        }

        public DocstoreAttachmentBytes GetFullAttachment(string parentId, string attachmentId)
        {
            var data = Db.GetDocument(parentId)?.ToDictionary();
            if (data == null ||
                !(data.GetValueOrDefault(AttachmentsPropertyName) is Dictionary<string, object> attachments) ||
                !(attachments.GetValueOrDefault(attachmentId) is Dictionary<string, object> attachment))
            {
                // Null when the document, its attachments or this attachment is missing.
                return null;
            }
            return new DocstoreAttachmentBytes
            {
                Data = Convert.FromBase64String((string)attachment["data"]),
                MimeType = attachment["content_type"] as string
            };
        }

        public DocstoreAttachmentStream GetFullAttachmentStream(string parentId, string attachmentId)
        {
            var attachment = GetFullAttachment(parentId, attachmentId);
            // The stream is a new memory stream positioned at the start, and the caller disposes
            // it.
            return attachment == null
                ? null
                : new DocstoreAttachmentStream { Data = new MemoryStream(attachment.Data.ToArray()), MimeType = attachment.MimeType };
        }

        public IEnumerable<byte> GetAttachment(string parentId, string attachmentId)
        {
            return GetFullAttachment(parentId, attachmentId)?.Data;
        }

        public Stream GetAttachmentStream(string parentId, string attachmentId)
        {
            return GetFullAttachmentStream(parentId, attachmentId)?.Data;
        }

        public bool DeleteAttachment(string parentId, string attachmentId)
        {
            var document = Db.GetDocument(parentId)?.ToMutable();
            var data = document?.ToDictionary();
            // False when there is nothing to remove.
            if (data == null ||
                !(data.GetValueOrDefault(AttachmentsPropertyName) is Dictionary<string, object> attachments) ||
                !attachments.Remove(attachmentId))
            {
                return false;
            }
            // The entry was removed from the dictionary inside data, so saving data stores the
            // removal; a change saved in between gives false.
            return Db.Save(document.SetData(data), ConcurrencyControl.FailOnConflict);
        }

        #endregion

        #region Queries

        private IQuery CreateQuery(IExpression where, IOrdering ordering = null, int limit = int.MaxValue, int skip = 0)
        {
            // Each row holds the id, the revision and the whole body, which SelectResult.All puts
            // under the database name.
            var query = QueryBuilder.Select(SelectResult.Expression(Meta.ID), SelectResult.Expression(Meta.RevisionID), SelectResult.All())
                .From(DataSource.Database(Db))
                .Where(where);
            var limitExpression = Couchbase.Lite.Query.Expression.Int(limit);
            var skipExpression = Couchbase.Lite.Query.Expression.Int(skip);
            // Limit and skip are always applied; the defaults (int.MaxValue, 0) return every row,
            // and limit 1 with skip 0 returns the first.
            return ordering == null
                ? query.Limit(limitExpression, skipExpression)
                : query.OrderBy(ordering).Limit(limitExpression, skipExpression);
        }

        private static IOrdering Order(string path, bool isAscending)
        {
            return isAscending ? Ordering.Property(path).Ascending() : Ordering.Property(path).Descending();
        }

        private List<T> Query<T>(IExpression where, IOrdering ordering = null, int limit = int.MaxValue, int skip = 0)
            where T : DocBaseModel, new()
        {
            using (var query = CreateQuery(where, ordering, limit, skip))
            {
                // Rows that do not convert are dropped, so the list can be shorter than the number
                // of rows or the limit.
                return ToModels<T>(query.Execute()).Select(r => r.Value).ToList();
            }
        }

        private List<KeyValuePair<string, T>> ToModels<T>(IResultSet results) where T : DocBaseModel, new()
        {
            var models = new List<KeyValuePair<string, T>>();
            foreach (var row in results)
            {
                var values = row.ToDictionary();
                var id = (string)values["id"];
                // The document body is the one dictionary in the row.
                var model = ToModel<T>(id, values["revisionID"] as string, values.Values.OfType<IDictionary<string, object>>().First());
                if (model != null)
                {
                    models.Add(new KeyValuePair<string, T>(id, model));
                }
            }
            return models;
        }

        private static T ToModel<T>(string id, string revision, IDictionary<string, object> data) where T : DocBaseModel, new()
        {
            try
            {
                var model = DocBaseModel.CreateAndPopulateFromJsonDictionary<T>(data);
                // The id and revision from the metadata replace any found in the body.
                model.Id = id;
                model.Rev = revision;
                return model;
            }
            catch (Exception ex)
            {
                DocstoreLogger.Error(Errors.Database.ConvertCBLDocumentToDocBaseModel, null, ex);
                return null;
            }
        }

        public List<T> GetAllDocumentsOfType<T>(int limit = Int32.MaxValue) where T : DocBaseModel, new()
        {
            return Query<T>(BdExpression.DocTypeEqualTo<T>(), null, limit);
        }

        public List<T> GetAllDSTU2FhirDocumentsOfType<T>(int limit = Int32.MaxValue) where T : DocBaseModel, new()
        {
            // Matches documents of type T whose fhirVersion property is DSTU2.
            return Query<T>(BdExpression.DocTypeEqualTo<T>()
                .And(BdExpression.PropertyEqualTo("fhirVersion", FhirDocument.FhirVersionType.DSTU2.ToString())), null, limit);
        }

        public int CountDocumentsOfType<T>() where T : DocBaseModel
        {
            using (var query = CreateQuery(BdExpression.DocTypeEqualTo<T>()))
            {
                // Counts rows, including any that would not convert to a model.
                return query.Execute().Count();
            }
        }

        public List<FhirDocument<T>> GetAllDocumentsOfFhirType<T>(int limit = Int32.MaxValue) where T : Hl7.Fhir.Model.DomainResource
        {
            // Matches on the type's C# name: Observation selects documents whose FHIR type
            // property is Observation.
            return Query<FhirDocument<T>>(BdExpression.PropertyEqualTo(FhirDocument.FhirTypeJsonPropertyName, typeof(T).Name), null, limit);
        }

        public Task<List<T>> GetEventsAsync<T>(DateTimeOffset start, DateTimeOffset end, bool isAscending = false,
                                               int resultLimit = Int32.MaxValue, int skip = 0, IdmUser user = null)
            where T : DocBaseModel, IEvent, new()
        {
            // A new T is made only to read its timestamp path, which is why T needs a
            // parameterless constructor.
            return GetByDateAsync<T>(new T().TimeStampPath, start, end, isAscending, resultLimit, skip, user);
        }

        public Task<List<T>> GetGoalsByStartDateAsync<T>(DateTimeOffset start, DateTimeOffset end, bool isAscending = false,
                                                         int resultLimit = Int32.MaxValue, int skip = 0, IdmUser user = null)
            where T : IdmGoal, new()
        {
            return GetByDateAsync<T>(GoalStartDatePath, start, end, isAscending, resultLimit, skip, user);
        }

        public Task<List<T>> GetDocumentsByCreatedOn<T>(DateTimeOffset start, DateTimeOffset end, bool isAscending = false,
                                                        int resultLimit = Int32.MaxValue, int skip = 0, IdmUser user = null)
            where T : DocBaseModel, new()
        {
            return GetByDateAsync<T>(CreatedOnPath, start, end, isAscending, resultLimit, skip, user);
        }

        /// <summary>
        /// Documents of type T whose date at the path lies in the range, in date order; with a
        /// user, only those about that user.
        /// </summary>
        private Task<List<T>> GetByDateAsync<T>(string path, DateTimeOffset start, DateTimeOffset end, bool isAscending,
                                                int resultLimit, int skip, IdmUser user)
            where T : DocBaseModel, new()
        {
            var where = BdExpression.DocTypeEqualTo<T>().AndTimestampIsBetween(path, start, end);
            if (user != null)
            {
                where = where.And(BdExpression.PropertyEqualTo("subjectId", user.Id));
            }
            // The expression is built on the caller's thread and the query runs on the thread
            // pool.
            return Task.Run(() => Query<T>(where, Order(path, isAscending), resultLimit, skip));
        }

        public Task<T> GetLatestFhirEventObservationAsync<T>() where T : FhirEventObservation, new()
        {
            return GetLatestEventAsync<T>();
        }

        /// <summary>
        /// The latest by event timestamp, or by creation for documents that are no events.
        /// </summary>
        public Task<T> GetLatestEventAsync<T>() where T : DocBaseModel, new()
        {
            // Sorted newest first with limit 1; an empty result gives null.
            var path = (new T() as IEvent)?.TimeStampPath ?? CreatedOnPath;
            return Task.Run(() => Query<T>(BdExpression.DocTypeEqualTo<T>(), Order(path, false), 1).FirstOrDefault());
        }

        public List<QnA> GetQnAListByCategory(string category, string[] languageList)
        {
            // Locale and category are filtered in the query; the selected country is filtered
            // afterwards in memory.
            return ForSelectedCountry(Query<QnA>(BdExpression.DocTypeEqualTo<QnA>()
                .And(BdExpression.PropertyEqualTo("bdCategory", category))
                .And(BdExpression.PropertyIsIn(ContentDocument.LocalePropertyName, languageList))));
        }

        public List<string> GetQnACategories(string[] languageList)
        {
            // Null categories are dropped and the rest returned once each; string comparison is
            // case sensitive.
            return ForSelectedCountry(Query<QnA>(BdExpression.DocTypeEqualTo<QnA>()
                    .And(BdExpression.PropertyIsIn(ContentDocument.LocalePropertyName, languageList))))
                .Select(q => q.BDCategory).Where(c => c != null).Distinct().ToList();
        }

        public Task<List<ArticleDoc>> GetArticlesByCategory(string category, List<string> languageList)
        {
            return Task.Run(() => ArticlesOfCategory(ContentTypes.ContentTypeArticle, languageList, category));
        }

        public Task<List<ArticleDoc>> GetCategoriesFromArticle(string[] languageList)
        {
            // Each category's first article stands for the category.
            return Task.Run(() => OnePerCategory(ArticlesOfCategory(ContentTypes.ContentTypeArticle, languageList, null)));
        }

        public Task<List<ArticleDoc>> GetRecipesForCategory(string category, List<string> languageList)
        {
            return Task.Run(() => ArticlesOfCategory(ContentTypes.ContentTypeRecipe, languageList, category));
        }

        public Task<List<ArticleDoc>> GetRecipeCategories(string[] languageList)
        {
            return Task.Run(() => OnePerCategory(ArticlesOfCategory(ContentTypes.ContentTypeRecipe, languageList, null)));
        }

        /// <summary>
        /// Article docs of the content type in the languages, of one category or of all.
        /// </summary>
        private List<ArticleDoc> ArticlesOfCategory(string contentType, IEnumerable<string> languageList, string category)
        {
            var where = BdExpression.DocTypeEqualTo<ArticleDoc>()
                .And(BdExpression.PropertyEqualTo(ContentDocument.ContentTypePropertyName, contentType))
                .And(BdExpression.PropertyIsIn(ContentDocument.LocalePropertyName, languageList.ToArray()));
            // A null category leaves the query open to every category.
            if (category != null)
            {
                where = where.And(BdExpression.PropertyEqualTo(ArticleDoc.VirtualContentTypePropertyName, category));
            }
            return ForSelectedCountry(Query<ArticleDoc>(where));
        }

        private static List<ArticleDoc> OnePerCategory(List<ArticleDoc> articles)
        {
            // Articles A in x, B in y and C in x give [A, B]; GroupBy keeps the order in which
            // categories first appear, and articles without a category are dropped.
            return articles.Where(a => a.VirtualContentType != null).GroupBy(a => a.VirtualContentType).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Content for the selected country, for all countries, or for no country in particular.
        /// </summary>
        private List<T> ForSelectedCountry<T>(List<T> documents) where T : ContentDocument
        {
            // With DE selected, a document for [FR] is dropped; documents for [DE, FR], for no
            // countries, or for the global country are kept.
            return SelectedCountry == null
                ? documents
                : documents.Where(d => d.Countries == null || !d.Countries.Any() ||
                                       d.Countries.Contains(SelectedCountry) || d.Countries.Contains(ContentDocument.Country_Global)).ToList();
        }

        public void PrintDb()
        {
            // Logs every document in the database, with no limit.
            foreach (var row in QueryBuilder.Select(SelectResult.Expression(Meta.ID), SelectResult.All()).From(DataSource.Database(Db)).Execute())
            {
                DocstoreLogger.Debug(JsonConvert.SerializeObject(row.ToDictionary()));
            }
        }

        #endregion

        #region Change listeners

        public RepoChangeListenerToken AddDocumentChangeListener<T>(DateTimeOffset start, DateTimeOffset end,
                                                                    EventHandler<RepoQueryChangedEventArgs<T>> eventHandler,
                                                                    bool isAscending = false)
            where T : DocBaseModel, IEvent, new()
        {
            var path = new T().TimeStampPath;
            var where = BdExpression.DocTypeEqualTo<T>().AndTimestampIsBetween(path, start, end);
            // The query is built by a factory, so the token can create it again; the listener
            // belongs to this instance.
            return AddListener(() => CreateQuery(where, Order(path, isAscending)), eventHandler, true);
        }

        /// <summary>
        /// A listener created for the server session is not one of this instance's listeners, so
        /// pausing or removing all of them leaves it running.
        /// </summary>
        public RepoChangeListenerToken AddDocumentChangeListener<T>(string[] ids, EventHandler<RepoQueryChangedEventArgs<T>> eventHandler,
                                                                    bool createdByServer = false)
            where T : DocBaseModel, new()
        {
            // A null id list watches every document of type T; otherwise only the listed ids.
            var where = ids == null
                ? BdExpression.DocTypeEqualTo<T>()
                : BdExpression.DocTypeEqualTo<T>().And(Meta.ID.In(BdExpression.ToExpressionArray(ids)));
            return AddListener(() => CreateQuery(where), eventHandler, !createdByServer);
        }

        private RepoChangeListenerToken AddListener<T>(Func<IQuery> queryFactory, EventHandler<RepoQueryChangedEventArgs<T>> eventHandler, bool isInstanceListener)
            where T : DocBaseModel, new()
        {
            // Each change is converted to models of type T before the handler is called, with this
            // repository as sender.
            var token = new RepoChangeListenerToken(queryFactory, (sender, e) =>
            {
                var args = new RepoQueryChangedEventArgs<T> { Error = e.Error };
                try
                {
                    // A conversion failure is logged and passed on as Error, and Results stays
                    // unset.
                    args.Results = e.Results == null ? null : ToModels<T>(e.Results);
                }
                catch (Exception ex)
                {
                    DocstoreLogger.Error(Errors.Database.ParseAndSortListenerQueryResultsFailure, null, ex);
                    args.Error = ex;
                }
                eventHandler?.Invoke(this, args);
            });

            if (isInstanceListener)
            {
                // The list is locked because listeners are added and removed from different
                // threads.
                lock (_listenerTokens)
                {
                    _listenerTokens.Add(token);
                }
            }
            return token;
        }

        public void RemoveDocumentChangeListener(RepoChangeListenerToken listenerToken)
        {
            // Deactivated even when it is not in the list, as with a listener made for the server
            // session.
            listenerToken?.Deactivate();
            lock (_listenerTokens)
            {
                _listenerTokens.Remove(listenerToken);
            }
        }

        public void RemoveAllDocumentChangeListeners()
        {
            lock (_listenerTokens)
            {
                // Only this instance's listeners are stopped; server-session listeners keep
                // running.
                _listenerTokens.ForEach(t => t.Deactivate());
                _listenerTokens.Clear();
            }
        }

        public void PauseAllDocumentChangeListeners()
        {
            lock (_listenerTokens)
            {
                _listenerTokens.ForEach(t => t.Pause());
            }
        }

        public void ResumeAllDocumentChangeListeners()
        {
            lock (_listenerTokens)
            {
                // Deactivated tokens are skipped, so a removed listener is not started again.
                _listenerTokens.Where(t => !t.IsDeactivated).ToList().ForEach(t => t.Resume());
            }
        }

        #endregion

        #region Sync

        public void StartSync(CookieAuthSyncOptions options)
        {
            // Without a session cookie, the authenticator gets a null session id and cookie name.
            StartSync(options, new SessionAuthenticator(options.SessionCookie?.SessionId, options.SessionCookie?.CookieName));
        }

        public void StartSync(SimpleAuthSyncOptions options)
        {
            StartSync(options, new BasicAuthenticator(options.UserName, options.Password));
        }

        private void StartSync(RepositorySyncOptions options, Authenticator authenticator)
        {
            lock (_lock)
            {
                // While sync is disabled nothing starts, and a replicator that is already running
                // is left as it is.
                if (IsDatabaseCloudSyncDisabled)
                {
                    DocstoreLogger.Debug("Cloud sync is disabled; sync not started");
                    return;
                }

                // The previous replicator is stopped first, so only one continuous replicator
                // runs.
                StopSync();
                SyncOptions = options;
                _authenticator = authenticator;
                // _authenticator is set first because CreateReplicator reads it, and _replicator
                // is set before Start so OnReplicatorStatusChanged hears the first status.
                _replicator = CreateReplicator(ReplicatorType.PushAndPull, options.IsContinuous, options.Channels);
                _replicator.Start();
            }
        }

        public bool StopSync()
        {
            lock (_lock)
            {
                if (_replicator == null)
                {
                    return false;
                }
                var replicator = _replicator;
                // Clearing the field before Stop makes OnReplicatorStatusChanged ignore this
                // replicator's final Stopped status.
                _replicator = null;
                replicator.Stop();
                return true;
            }
        }

        public Task<bool> SyncOnce(TimeSpan? timeout = default)
        {
            return SyncOnce(ReplicatorType.PushAndPull, timeout);
        }

        /// <summary>
        /// Pushes the local changes once; true means it failed.
        /// </summary>
        public async Task<bool> SyncToServer()
        {
            // When cloud sync is disabled, SyncOnce gives false, so this gives true.
            return !await SyncOnce(ReplicatorType.Push, null);
        }

        private async Task<bool> SyncOnce(ReplicatorType type, TimeSpan? timeout)
        {
            if (IsDatabaseCloudSyncDisabled)
            {
                // No replicator is made, and the result is false.
                return false;
            }

            // Continuations run asynchronously, so the code after the await does not run inside
            // the replicator's callback.
            var stopped = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Replicator replicator;
            lock (_lock)
            {
                // A one-shot replicator with the current authenticator and the channels of the
                // last StartSync; it is not stored in _replicator, so its status is not published,
                // but the documents it pulls still raise DataChanged.
                replicator = CreateReplicator(type, false, SyncOptions?.Channels);
            }
            // The listener is added before Start so the Stopped status cannot be missed.
            replicator.AddChangeListener((sender, e) =>
            {
                if (e.Status.Activity == ReplicatorActivityLevel.Stopped)
                {
                    stopped.TrySetResult(e.Status.Error == null);
                }
            });
            replicator.Start();

            // A null timeout waits as long as it takes; on timeout the replicator is stopped and
            // false is returned, with nothing written.
            if (await Task.WhenAny(stopped.Task, Task.Delay(timeout ?? Timeout.InfiniteTimeSpan)) != stopped.Task)
            {
                replicator.Stop();
                return false;
            }
            // Only success records the time and writes the status file.
            if (stopped.Task.Result)
            {
                _lastSyncTime = DateTimeOffset.UtcNow;
                WriteSyncStatus();
            }
            return stopped.Task.Result;
        }

        private Replicator CreateReplicator(ReplicatorType type, bool continuous, IEnumerable<string> channels)
        {
            // The channels are copied; an empty list puts no channel filter on the replication.
            var channelList = channels?.ToList() ?? new List<string>();
            // _initOptions has to hold an absolute server URL, otherwise the Uri constructor
            // throws here.
            var replicator = new Replicator(new ReplicatorConfiguration(Db, new URLEndpoint(new Uri(_initOptions.ServerUrl)))
            {
                ReplicatorType = type,
                Continuous = continuous,
                Channels = channelList,
                Authenticator = _authenticator
            });
            // Every replicator reports its status here, but only the running one gets past the
            // check in OnReplicatorStatusChanged.
            replicator.AddChangeListener((sender, e) => OnReplicatorStatusChanged((Replicator)sender, e.Status, channelList));
            replicator.AddDocumentReplicationListener(OnDocumentsReplicated);
            return replicator;
        }

        /// <summary>
        /// Status of the running sync only: a stopped or replaced replicator is no longer heard.
        /// </summary>
        private void OnReplicatorStatusChanged(Replicator replicator, ReplicatorStatus status, List<string> channels)
        {
            // One-shot replicators and a stopped or replaced continuous one end here.
            if (replicator != _replicator)
            {
                return;
            }

            var directionalStatus = new DirectionalRepoSyncStatus
            {
                Direction = SyncDirection.PushPull,
                State = ToSyncState(status.Activity),
                Completed = status.Progress.Completed,
                Total = status.Progress.Total,
                Error = status.Error,
                Channels = channels
            };
            // The status is stored, then written and raised, so anything that reads GetSyncStatus
            // while handling the event sees it.
            _syncStatus = directionalStatus;
            if (directionalStatus.IsSyncCompleted())
            {
                // UTC time of the last status that counts as completed.
                _lastSyncTime = DateTimeOffset.UtcNow;
            }
            WriteSyncStatus();

            // Raised on the replicator's callback thread; AuthChanged follows for every error, and
            // IsAuthorizationError tells whether it was one.
            SyncStatusChanged?.Invoke(this, new RepoSyncStatusChangedEventArgs(directionalStatus));
            if (status.Error != null)
            {
                AuthChanged?.Invoke(this, new RepoAuthChangedEventArgs
                {
                    IsAuthorizationError = directionalStatus.IsAuthenticationError(),
                    Error = status.Error,
                    SyncOptions = SyncOptions
                });
            }
        }

        private static DirectionalSyncState ToSyncState(ReplicatorActivityLevel activity)
        {
            switch (activity)
            {
                case ReplicatorActivityLevel.Offline:
                    return DirectionalSyncState.Offline;
                case ReplicatorActivityLevel.Connecting:
                    return DirectionalSyncState.Connecting;
                case ReplicatorActivityLevel.Busy:
                    return DirectionalSyncState.Busy;
                case ReplicatorActivityLevel.Idle:
                    // An idle replicator is up to date and waiting for changes.
                    return DirectionalSyncState.Waiting;
                default:
                    // Stopped, and any level not listed, map to Stopped.
                    return DirectionalSyncState.Stopped;
            }
        }

        private void OnDocumentsReplicated(object sender, DocumentReplicationEventArgs e)
        {
            // Pushed documents are local changes, and Save has already raised DataChanged for
            // them.
            if (e.IsPush)
            {
                return;
            }
            // One change per pulled document, marked external, with the server URL as source.
            DataChanged?.Invoke(this, new RepoChangedEventArgs
            {
                Changes = e.Documents.Select(d => new RepoChange { DocumentId = d.Id, SourceUrl = _initOptions?.ServerUrl }).ToList(),
                IsExternal = true,
                Source = _initOptions?.ServerUrl
            });
        }

        public RepoSyncStatus GetSyncStatus()
        {
            // Null inside until the first status arrives or is read back from the file.
            return new RepoSyncStatus { DirectionalStatus = _syncStatus };
        }

        public DateTimeOffset? GetLastSynctime()
        {
            // In UTC; null until a sync completes.
            return _lastSyncTime;
        }

        public string GetBaseUrl()
        {
            return _initOptions?.ServerUrl;
        }

        public void DisableDatabaseCloudSync()
        {
            // Does not stop a running replicator; it only stops StartSync and SyncOnce from
            // starting new ones.
            IsDatabaseCloudSyncDisabled = true;
        }

        public void EnableDatabaseCloudSync()
        {
            IsDatabaseCloudSyncDisabled = false;
        }

        /// <summary>
        /// The last sync status and time are kept beside the database, so a restart knows whether
        /// the first sync completed.
        /// </summary>
        private void WriteSyncStatus()
        {
            // Copied to locals because replicator callbacks and deletion can change the fields
            // while this runs.
            var db = _db;
            var status = _syncStatus;
            if (db == null)
            {
                return;
            }

            // The error is left out of the record; everything else in the status and the last sync
            // time are written.
            var record = new SyncRecord
            {
                Status = status == null ? null : new DirectionalRepoSyncStatus
                {
                    Direction = status.Direction,
                    State = status.State,
                    Completed = status.Completed,
                    Total = status.Total,
                    Channels = status.Channels
                },
                LastSyncTime = _lastSyncTime
            };
            try
            {
                // Writes from replicator callbacks and SyncOnce can overlap, and the lock stops
                // them from mixing in the file.
                lock (_lock)
                {
                    File.WriteAllText(Path.Combine(db.Path, SyncStatusFileName), JsonConvert.SerializeObject(record));
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not thrown, because this runs inside replicator callbacks.
                DocstoreLogger.Warn("Could not keep the sync status", ex);
            }
        }

        private void ReadSyncStatus()
        {
            // Called only from Initialize, right after _db is opened.
            var file = Path.Combine(_db.Path, SyncStatusFileName);
            // Without the file, both the status and the time start as null.
            var record = File.Exists(file) ? JsonConvert.DeserializeObject<SyncRecord>(File.ReadAllText(file)) : null;
            _syncStatus = record?.Status;
            _lastSyncTime = record?.LastSyncTime;
        }

        /// <summary>
        /// The JSON shape of the sync status file.
        /// </summary>
        private class SyncRecord
        {
            public DirectionalRepoSyncStatus Status { get; set; }

            public DateTimeOffset? LastSyncTime { get; set; }
        }

        #endregion
    }
}
