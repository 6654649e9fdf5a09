using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Fhir;

using Couchbase.Lite;

using Hl7.Fhir.Model;
using Task = System.Threading.Tasks.Task;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// Account repository service interface. Defines operations that may be performed against an account repository.
    /// </summary>
    public interface IRepositoryService : IDisposable, IDocumentStore
    {
        /// <summary>
        /// Initialize the repository service and local data storage services.
        /// </summary>
        /// <returns><c>true</c>, if initialization was successful, <c>false</c> otherwise.</returns>
        /// <param name="initOptions">Initialization options.</param>
        bool Initialize(RepositoryInitOptions initOptions);

        /// <summary>
        /// Governs whether the account repository service has been initialized.
        /// </summary>
        /// <returns><c>true</c>, if initialized, <c>false</c> otherwise.</returns>
        bool IsInitialized();

        /// <summary>
        /// Changes the encryption key for the local data storage.
        /// </summary>
        /// <param name="newkey">The new encryption key to be used.</param>
        void ChangeEncryptionKey(string newkey);

        /// <summary>
        /// Deletes the local data store and initializes it again.
        /// </summary>
        /// <param name="forceInitialization">Whether initialization is forced.</param>
        void DeleteAndReinitializeLocalStore(bool forceInitialization = false);

        /// <summary>
        /// Deletes the local data store.
        /// </summary>
        /// <param name="fileName">Optional name of the file to delete.</param>
        void DeleteLocalStore(string fileName = null);

        /// <summary>
        /// Sets the default meta data values to be used for this account repository.
        /// </summary>
        /// <param name="channels">The default list of channels to be associated with documents in this repository.</param>
        /// <param name="writers">The default list of writers, if any, with documents in this repository.</param>
        /// <param name="userId">The default user id, e.g. the useraccount email, to be associated with the document creation and modified.</param>
        void SetDefaultMetaData(IEnumerable<string> channels, IEnumerable<string> writers, string userId);

        /// <summary>
        /// Gets the default channels.
        /// </summary>
        /// <returns>The default channels.</returns>
        List<string> GetDefaultChannels();

        /// <summary>
        /// Gets the default writers.
        /// </summary>
        /// <returns>The default writers.</returns>
        List<string> GetDefaultWriters();

        /// <summary>
        /// Gets the default creator/modifier uid (e.g. the user email address).
        /// </summary>
        /// <returns>The default creator/modifier uid.</returns>
        string GetDefaultCreatorModifier();

        /// <summary>
        /// Gets a thread-safe copy of the repo service, using the same underlying couchbase lite database instance.
        /// </summary>
        IRepositoryService GetThreadSafeCopy();

        /// <summary>
        /// Occurs when data changed.
        /// </summary>
        event EventHandler<RepoChangedEventArgs> DataChanged;

        /// <summary>
        /// Occurs when authentication changed.
        /// </summary>
        event EventHandler<RepoAuthChangedEventArgs> AuthChanged;

        /// <summary>
        /// Occurs when sync status changed.
        /// </summary>
        event EventHandler<RepoSyncStatusChangedEventArgs> SyncStatusChanged;

        /// <summary>
        /// Adds a document change listener. These can be created for specific document id's. Listeners may be paused
        /// so that they don't receive notification of database changes.
        /// </summary>
        /// <returns>The document change listener.</returns>
        /// <param name="start">Start time for the range of events to listen for on changes.</param>
        /// <param name="end">End time for the range of events to listen for on changes.</param>
        /// <param name="eventHandler">The event handler.</param>
        /// <param name="isAscending">Whether sort is ascending. By default sort is descending.</param>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        RepoChangeListenerToken AddDocumentChangeListener<T>(DateTimeOffset start,
                                                             DateTimeOffset end,
                                                             EventHandler<RepoQueryChangedEventArgs<T>> eventHandler,
                                                             bool isAscending = false)
            where T : DocBaseModel, IEvent, new();

        /// <summary>
        ///  Adds a document change listener for particular set of documents in particular channel. These can be created for specific document id's. Listeners may be paused
        ///  so that they don't receive notification of database changes.
        /// </summary>
        /// <returns>The document change listener.</returns>
        /// <param name="ids">Document ids used in query for document change event</param>
        /// <param name="eventHandler">The event handler.</param>
        /// <param name="createdByServer">If created server true else made just for current instance</param>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        RepoChangeListenerToken AddDocumentChangeListener<T>(string[] ids,
                                                     EventHandler<RepoQueryChangedEventArgs<T>> eventHandler,
                                                     bool createdByServer = false)
            where T : DocBaseModel, new();

        /// <summary>
        /// Removes the document change listener.
        /// </summary>
        /// <param name="listenerToken">Listener token.</param>
        void RemoveDocumentChangeListener(RepoChangeListenerToken listenerToken);

        /// <summary>
        /// Removes all document change listeners.
        /// </summary>
        void RemoveAllDocumentChangeListeners();

        /// <summary>
        /// Pauses all document change listeners.
        /// </summary>
        void PauseAllDocumentChangeListeners();

        /// <summary>
        /// Resumes all document change listeners.
        /// </summary>
        void ResumeAllDocumentChangeListeners();

        /// <summary>
        /// Starts pulling data from the accounts service, using cookie-based authentication. Sync status
        /// can be monitored by registering for the SyncStatusChanged event.
        /// </summary>
        /// <param name="options">Account repository replication options.</param>
        void StartSync(CookieAuthSyncOptions options);

        /// <summary>
        /// Starts pulling data from the accounts service, using http basic authentication. Sync status
        /// can be monitored by registering for the SyncStatusChanged event.
        /// </summary>
        /// <param name="options">Account repository replication options.</param>
        void StartSync(SimpleAuthSyncOptions options);

        /// <summary>
        /// Attempts to stop currently active sync session.
        /// </summary>
        /// <returns><c>true</c>, if active sync and termination attempt was sync, <c>false</c> otherwise.</returns>
        bool StopSync();

        /// <summary>
        /// Gets the account repository sync options that were used when an active sync process was started.
        /// </summary>
        /// <value>The account repository sync options.</value>
        RepositorySyncOptions SyncOptions { get; }

        /// <summary>
        /// Perform both a push and pull in the same synchronization session.
        /// </summary>
        /// <param name="timeout">An optional timeout, via a TimeSpan. If omitted, the sync session will wait until completion.</param>
        /// <returns><c>true</c>, if sync was synced, <c>false</c> otherwise.</returns>
        Task<bool> SyncOnce(TimeSpan? timeout = default);

        /// <summary>
        /// Sets the expiration on the current local and replications instances for the specified document.
        /// </summary>
        /// <returns><c>true</c>, if expiration was set, <c>false</c> otherwise.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="expiration">Expiration.</param>
        /// <remarks>
        /// Expiring documents can cause confusion, especially when using a sync session to push and pull. If you know have
        /// a document past its expiration and no longer wish to have it hanging around, consider deleting it instead.
        /// </remarks>
        Task<bool> SetExpiration(string id, DateTimeOffset expiration);

        /// <summary>
        /// Gets the sync status by querying for the replication of most recent sync start time. This will include
        /// a push and pull parameter, stating specifically the details about each activity.
        /// </summary>
        /// <returns>The sync status container, or null if no sync container is found.</returns>
        RepoSyncStatus GetSyncStatus();

        /// <summary>
        /// Gets most recent sync time (UTC).
        /// </summary>
        /// <returns> The sync time (UTC) if  there is non-zero value for most recent sync time, null otherwise.</returns>
        DateTimeOffset? GetLastSynctime();

        /// <summary>
        /// Syncs database to Couch db
        /// </summary>
        /// <returns>True if failure, false otherwise.</returns>
        Task<bool> SyncToServer();

        /// <summary>
        /// Gets a list of conflicting revisions of objects of type T.
        /// </summary>
        /// <returns>The conflicting revisions asynchronous.</returns>
        /// <param name="documentId">Document identifier.</param>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        Task<List<T>> GetConflictingRevisionsAsync<T>(string documentId) where T : DocBaseModel, new();

        /// <summary>
        /// Resolves any save conflicts based upon an assertion of the "winning" document. Attempted
        /// resolution is as follows:
        /// 1. Iterate the current document database, looking for records with the same key. The number of such
        /// records defines the conflict resolution mechanisim:
        ///
        /// 1 record:  No conflict. Merge any fields in winner object that are different. Save winner object.
        /// 2 records: Never resolve more than one level deep. Save winning revision, deleting the alternate.
        /// N records: Resolve to lowest generation; i.e. merge any winning/alternate fields into first record;
        ///            delete all remaining records.
        /// </summary>
        /// <returns>False if resolution failed, true if it succeeded.</returns>
        /// <param name="winner">Winner.</param>
        /// <param name="useDefaultMetaData">Whether or not the save should update the document meta data to
        /// reflect default meta data.</param>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        bool ResolveSaveConflict<T>(T winner, bool useDefaultMetaData = true) where T : DocBaseModel, new();

        /// <summary>
        /// Gets all objects of type T.
        /// </summary>
        /// <returns>The all documents of type.</returns>
        /// <param name="limit">Limits the number of rows returned</param>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        List<T> GetAllDocumentsOfType<T>(int limit = Int32.MaxValue) where T : DocBaseModel, new();

        /// <summary>
        /// Gets all objects of type T.
        /// </summary>
        /// <returns>The all dSTU2 fhir documents of type.</returns>
        /// <param name="limit">Limits the number of rows returned</param>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        List<T> GetAllDSTU2FhirDocumentsOfType<T>(int limit = Int32.MaxValue) where T : DocBaseModel, new();

        /// <summary>
        /// Gets the number of documents in the repository corresponding to the D.o.c.m wrapper type.
        /// </summary>
        /// <returns>The count.</returns>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        int CountDocumentsOfType<T>() where T : DocBaseModel;

        /// <summary>
        /// Gets all objects of matching D.o.c.m wrapper type and Fhir class type.
        /// </summary>
        /// <returns>The all documents of fhir type.</returns>
        /// <param name="limit">Limits the number of rows returned</param>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        List<FhirDocument<T>> GetAllDocumentsOfFhirType<T>(int limit = Int32.MaxValue) where T : DomainResource;

        /// <summary>
        /// Gets all events within the specified dates of any event type.
        /// Set id Prefix to filter those events to documents beginning with that prefix.
        /// </summary>
        /// <returns>All events within the specified dates of any event type.</returns>
        /// <param name="start">Start time for the range of events.</param>
        /// <param name="end">End time for the range of events.</param>
        /// <param name="isAscending">Whether sort is ascending. By default sort is descending.</param>
        /// <param name="resultLimit">Limits the number of rows returned</param>
        /// <param name="skip">Offset to start the result set from.</param>
        /// <param name="user">User object containing the author.</param>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        Task<List<T>> GetEventsAsync<T>(DateTimeOffset start, DateTimeOffset end, bool isAscending = false,
                                        int resultLimit = Int32.MaxValue, int skip = 0, IdmUser user = null)
            where T : DocBaseModel, IEvent, new();

        /// <summary>
        /// Gets all Goals within the specified dates of IdMGoal type.
        /// </summary>
        /// <returns>All Goals within the specified dates of IdMGoal type</returns>
        /// <param name="start">Start time for the range of events.</param>
        /// <param name="end">End time for the range of events.</param>
        /// <param name="isAscending">Whether sort is ascending. By default sort is descending.</param>
        /// <param name="resultLimit">Limits the number of rows returned</param>
        /// <param name="skip">Offset to start the result set from.</param>
        /// <param name="user">User object containing the author.</param>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        Task<List<T>> GetGoalsByStartDateAsync<T>(DateTimeOffset start, DateTimeOffset end, bool isAscending = false,
                                                  int resultLimit = Int32.MaxValue, int skip = 0, IdmUser user = null)
        where T : IdmGoal, new();

        /// <summary>
        /// Gets the documents of a given type by date range of CreatedOn Date and other given parameters.
        /// </summary>
        /// <returns>The list of documents of given type asynchn</returns>
        /// <param name="start">Start time for the range of events.</param>
        /// <param name="end">End time for the range of events.</param>
        /// <param name="isAscending">Whether sort is ascending. By default sort is descending.</param>
        /// <param name="resultLimit">Limits the number of rows returned</param>
        /// <param name="skip">Offset to start the result set from.</param>
        /// <param name="user">User object containing the author.</param>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        Task<List<T>> GetDocumentsByCreatedOn<T>(DateTimeOffset start, DateTimeOffset end, bool isAscending = false,
                                        int resultLimit = Int32.MaxValue, int skip = 0, IdmUser user = null)
            where T : DocBaseModel, new();

        /// <summary>
        /// Deletes amplitude events from the repository. This is currently the only mechanism to prune
        /// amplitude events.
        /// </summary>
        /// <returns>The amplitude events.</returns>
        /// <param name="idPrefix">Identifier prefix.</param>
        /// <param name="maximumAge">Maximum age.</param>
        Task DeleteAmplitudeEvents(string idPrefix, DateTimeOffset maximumAge);

        /// <summary>
        /// Return the database url used by the repository.
        /// </summary>
        string GetBaseUrl();

        /// <summary>
        /// Debug method dumps the database to the console.
        /// </summary>
        void PrintDb();

        /// <summary>
        /// Gets a document's internal Json via its database id.
        /// </summary>
        /// <returns>The requested Json.</returns>
        /// <param name="documentId">Document identifier.</param>
        string GetJson(string documentId);

        /// <summary>
        /// Disables cloud synchronization for the database.
        ///
        /// <remarks>
        /// Warning! This is not a permenanent state; to resume sync you must call EnableDatabaseCloudSync()
        /// and kick off sync again via our through Couchbase Lite (DisableDatabsaeCloudSync will not
        /// stop currently active syncs).
        ///</remarks>
        /// </summary>
        void DisableDatabaseCloudSync();

        /// <summary>
        /// Enables cloud synchronization for the database.
        /// <remarks>
        /// Warning! This is not a permenanent state; to resume sync you must call EnableDatabaseCloudSync()
        /// and kick off sync again via our through Couchbase Lite (DisableDatabsaeCloudSync will not
        /// stop currently active syncs).
        /// </remarks>
        /// </summary>
        void EnableDatabaseCloudSync();

        /// <summary>
        /// Gets a value indicating whether this is database lcoud service is disabled.
        /// </summary>
        /// <value><c>true</c> if is database lcoud service disabled; otherwise, <c>false</c>.</value>
        bool IsDatabaseCloudSyncDisabled { get; }

        /// <summary>
        /// Retrieves the database object used by this instance of the Repository Service
        /// Be aware that there is a performance penalty if this is used to replay documents
        /// using the Couchbase API directly.
        /// </summary>
        /// <returns>The Database for the Couchbase Lite API</returns>
        /// <list type="document links">
        /// <item>
        /// <term>
        /// Documentation for the Couchbase Database Class
        /// </term>
        /// <description>
        /// https://forums.couchbase.com/t/document-for-object-initializer-for-database-class/8119
        /// </description>
        /// </item>
        /// <item>
        /// <term>
        /// Documentation
        /// </term>
        /// <description>
        /// https://docs.couchbase.com/couchbase-lite/1.4/csharp-native.html#chapter-csnative-dbclass
        /// </description>
        /// </item>
        /// </list>
        Database GetDatabase();

        /// <summary>
        /// Gets a QnA List of docs that are of type QnA. Filtered by catgory.
        /// </summary>
        /// <returns>The qn alist by category.</returns>
        /// <param name="category">Category.</param>
        /// <param name="languageList">Language list.</param>
        List<QnA> GetQnAListByCategory(string category, string[] languageList);

        /// <summary>
        /// Gets a list of all the article categories.
        /// </summary>
        /// <returns>The qn acategories.</returns>
        List<string> GetQnACategories(string[] languageList);

        /// <summary>
        /// Gets a list of articles for given category.
        /// </summary>
        /// <returns>List of articleDocs.</returns>
        Task<List<ArticleDoc>> GetArticlesByCategory(string category, List<string> languageList);

        /// <summary>
        /// Gets the categories of article docs.
        /// </summary>
        /// <returns>list of article docs with distinct categories.</returns>
        Task<List<ArticleDoc>> GetCategoriesFromArticle(string[] languageList);

        /// <summary>
        /// Gets list of recipe article docs for given category.
        /// </summary>
        /// <returns>The recipes for category.</returns>
        /// <param name="category">Category.</param>
        Task<List<ArticleDoc>> GetRecipesForCategory(string category, List<string> languageList);

        /// <summary>
        /// Returns all recipe categories if there are recipes
        /// </summary>
        /// <returns>string list of recipe category.</returns>
        Task<List<ArticleDoc>> GetRecipeCategories(string[] languageList);

        /// <summary>
        /// Gets the most recent Fhir Observation event for the user of the specified type.
        /// Observation types can be: mood, tiredness, restricted-activity, sleep or physical-activity
        /// </summary>
        /// <returns>Either the most recent event or null</returns>
        /// <typeparam name="T">Only objects of type T will be tested.</typeparam>
        Task<T> GetLatestFhirEventObservationAsync<T>() where T : FhirEventObservation, new();

        /// <summary>
        /// Gets the last logged event of a particular type (only of an app event)
        /// </summary>
        /// <returns>The latest event async.</returns>
        Task<T> GetLatestEventAsync<T>() where T : DocBaseModel, new();

        /// <summary>
        /// Delete Reference Doc entries
        /// </summary>
        Task PurgeReferenceDoc();

        /// <summary>
        /// To check for idm user id in the doc
        /// </summary>
        void InitializeIdmUserIdDocTypes(List<string> idmUserIdChannelDocTypes);

        /// <summary>
        /// SelectedCountry, the country which the user has selected during onboarding/personalization.
        /// This property is used to filter articles/recipes/QnAs by the country
        /// </summary>
        string SelectedCountry { get; set; }

        /// <summary>
        /// This property carries no documentation in the interface. Its meaning is set entirely by
        /// the implementing class, so check that class before reading or setting it.
        /// </summary>
        bool IsLogoutCalledForRefreshToken { get; set; }
    }
}
