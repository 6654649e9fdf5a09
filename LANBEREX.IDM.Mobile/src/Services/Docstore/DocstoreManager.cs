/*
 * Manages a per-user local document repository and drives its sync with the server in three
 * stages. Initialize reuses or creates a database name kept in local preferences, wires the
 * repository's auth, session-termination and connectivity callbacks, and opens the store.
 * StartSync then passes a session cookie to DoStartSync, which picks a stage from the repository's
 * sync status and the slim flag: a one-shot sync of the user's lookup channel, a one-shot sync of
 * configured initial channels, and then continuous sync. When a stage completes, its status
 * handler removes itself and calls DoStartSync again to start the next stage, all under one shared
 * lock. Timestamps and analytics events record how long each stage took.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using GalaSoft.MvvmLight;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Serialization;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services.Auth;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Xamarin.Forms;
using IConnectivity = LANBEREX.Common.Mobile.Core.Services.Net.IConnectivity;

using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core.Services.Net;
using LANBEREX.Common.Mobile.Core.Services.Reporting;


namespace LANBEREX.IDM.Mobile.Services.Docstore
{
    /// <summary>
    /// Holds the current cookie, the stage flags and the stage timestamps. Cookie and timestamp
    /// changes go through ObservableObject.Set, so observers get property-change notifications.
    /// </summary>
    public class DocstoreManager : ObservableObject, IDocstoreManager
    {
        /// <summary>
        /// Initial channels from the last slim stage whose configured list was not empty.
        /// SlimSyncStatusChanged uses them to ignore completion reports for other channel sets. The
        /// list stays empty, or keeps its old contents, when the configuration gives no channels.
        /// </summary>
        private List<string> _slimSyncChannels = new List<string>();

        /// <summary>
        /// Lookup id from the cookie last passed to StartSync; IsLoggedIn compares it with the
        /// current cookie.
        /// </summary>
        protected string _userName;
       
        /// <summary>
        /// Null until Initialize locates it. Reset and DeleteDatabaseFile set it back to null, so
        /// the next Initialize locates a new instance.
        /// </summary>
        protected IRepositoryService Repo;
        /// <summary>
        /// Handle for the StateShare listener added after a successful Initialize; reset and
        /// finalization only drop the reference.
        /// </summary>
        private RepoChangeListenerToken _terminatorDocListener;
        private readonly IMessageQueue messageQueue;
        /// <summary>
        /// Preference key whose value has the form "userName,databaseName", so a returning user
        /// reopens the same local database.
        /// </summary>
        private const string dbNamesKey = "dbName";

        public SyncSessionCookie Cookie => _cookie;

        private SyncSessionCookie _cookie = null;
        /// <summary>
        /// Set to true once DoStartSync reaches continuous sync. With an unchanged cookie it lets a
        /// repeated DoStartSync return early, and IsFirstSyncCompleted reports it.
        /// </summary>
        private bool _isAlreadyOnMainContent;
        /// <summary>
        /// Guards DoStartSync and the three status handlers. C# locks are re-entrant, so a handler
        /// that already holds the lock can call DoStartSync on the same thread.
        /// </summary>
        private object startSyncLock = new object();
        /// <summary>
        /// Last directional status received by any of the stage handlers.
        /// </summary>
        private DirectionalRepoSyncStatus syncStatus;
        /// <summary>
        /// Set to true by SlimSyncStatusChanged only around its nested DoStartSync call. Because of
        /// this, the continuous stage times and watches the first main sync only when it follows a
        /// slim stage.
        /// </summary>
        private bool isFromSlimSync = false;
        /// <summary>
        /// Static stage flags shared by every instance; UserNetworkType reads them to decide which
        /// network-switch event applies.
        /// </summary>
        public static bool isuserLookupSyncDone;
        public static bool isSlimSyncDone = false;

        /// <summary>
        /// Static flag, set once the first continuous sync that follows a slim stage reports
        /// completion.
        /// </summary>
        public static bool IsFirstMainSyncCompleted = false;       

        /// <summary>
        /// These service properties locate the service again on every access instead of caching it.
        /// </summary>
        protected IErrorHandler ErrorHandler => IoCRegistry.Locate<IErrorHandler>();
        protected IConfigBuilder ConfigBuilder => IoCRegistry.Locate<IConfigBuilder>();

        protected ILocalPreferences LocalPreferences => IoCRegistry.Locate<ILocalPreferences>();
        private IAnalyticsService _analyticsService => IoCRegistry.Locate<IAnalyticsService>();
        private IConnectivity _connectivity => IoCRegistry.Locate<IConnectivity>();

        /// <summary>
        /// Network type seen on an earlier UserNetworkType call; newNetwork holds a different type
        /// seen later, and together they detect a switch.
        /// </summary>
        private string oldNetwork { get; set; }

        private string newNetwork { get; set; }

        public DocstoreManager()
        {
            // Located once here, unlike the service properties, and used to register and
            // unregister the analytics sync handler.
            messageQueue = IoCRegistry.Locate<IMessageQueue>();
        }


        /// <summary>
        ///     Instance of underlying repository service. For advanced scenarios only.
        /// </summary>
        public IRepositoryService RepoInstance => Repo;

        /// <summary>
        /// Detaches the auth handler so the repository no longer calls back into this instance.
        /// Unlike Reset, it does not stop sync or dispose the repository.
        /// </summary>
        ~DocstoreManager()
        {
            if (Repo != null)
            {
                Repo.AuthChanged -= OnRepoAuthChanged;
                _terminatorDocListener = null;
            }
        }

        #region Initialization and Startup

        public bool IsInitialized()
        {
            // Both checks are needed: a repository that has been located but not yet initialized
            // gives false.
            return Repo != null && Repo.IsInitialized();
        }

        /// <summary>
        ///     Initializes the manager with the specified database and encryption key.
        /// </summary>
        /// <param name="name">Database name</param>
        /// <param name="encryptionKey">Encryption key</param>
        /// <returns>True if succeed, and false if failed.</returns>
        public async Task<bool> Initialize(string name, string encryptionKey)
        {
            // Without a key it fails at once, before any preference is read or written.
            if (encryptionKey == null)
            {
                return false;
            }

            // A missing preference gives null, which leads straight to creating a new database
            // name.
            var dbValue = LocalPreferences.Get(dbNamesKey, (string)null);

            string localName = null;

            if (dbValue != null)
            {
                // Example: a stored "alice,db1234" read for name "alice" reuses db1234. Read for
                // "bob", it deletes the local store and a new name is created below. A value that
                // does not split into exactly two parts is ignored, and a new name is created.
                var dbValues = dbValue.Trim().Split(',');

                // if we have two items, deal with it
                if (dbValues.Length == 2)
                {
                    var userName = dbValues[0];

                    if (userName == name)
                    {
                        // grab the current database name
                        localName = dbValues[1];
                    }

                    // only delete if the username was valid
                    else if (!string.IsNullOrWhiteSpace(userName))
                    {
                        // delete the old database file from a different user
                        DeleteDatabaseFile();
                    }
                }
            }

            // no local database name, create one
            if (localName == null)
            {
                // create a new db name for the new user
                localName = "db" + Guid.NewGuid();

                // create the new string value
                var saveValue = string.Format("{0},{1}", name, localName);

                // save it
                LocalPreferences.Set(dbNamesKey, saveValue);
            }

            // DeleteDatabaseFile above may have set Repo to null. In that case a new repository is
            // located here and its auth event is wired.
            if (Repo == null)
            {
                Repo = IoCRegistry.Locate<IRepositoryService>();
                if (Repo != null)
                {
                    Repo.AuthChanged += OnRepoAuthChanged;
                }
            }
            // The server URL comes from the "sync-gateway-options" entry of the app configuration
            // and is null when that entry is absent.
            var syncOptions = new RepositoryInitOptions
            {
                LocalName = localName,
                ServerUrl = ConfigBuilder.GetAppConfiguration().GetJson<AppServiceOptions>("sync-gateway-options", null)?.Url,
                EncryptionKey = encryptionKey,
            };
            // Opening the store runs on a worker thread so the caller's thread is not held while
            // it opens.
            var res = await Task.Run(() =>
            {
                return Repo.Initialize(syncOptions);
            });
            if (res)
            {
                // Only a store that opened successfully gets the session-termination listener. A
                // failed open still wires connectivity below before returning false.
                _terminatorDocListener =
                    Repo.AddDocumentChangeListener<StateShare>(null, CheckStateForSessionTermination, true);
            }

            var cnnectivity = IoCRegistry.Locate<IConnectivity>();
            // Removing the handler before adding it keeps a single subscription when Initialize
            // runs more than once.
            cnnectivity.ConnectivityChanged -= OnConnectivtyChanged;
            cnnectivity.ConnectivityChanged += OnConnectivtyChanged;

            //Initializing idmUserId types documents such as patient, protocolRoster as per couchbase desing doc document 
            Repo.InitializeIdmUserIdDocTypes(ConfigBuilder.GetAppConfiguration().GetJson<List<string>>("idm-channel-docTypes", null));

            // return the result
            return res;
        }

        private void OnConnectivtyChanged(object sender, LANBEREX.Common.Mobile.Core.Services.Net.ConnectivityChangedEventArgs e)
        {
            // Broadcasts the new connected state. It then calls UserNetworkType so that a network
            // change during a sync stage is reported to analytics.
            Console.WriteLine($"**** Connectivity changed: {e.IsConnected} {e.ToString()}");


            // A locally located queue that shadows the messageQueue field.
            var messageQueue = IoCRegistry.Locate<IMessageQueue>();
            messageQueue?.Send(new ConnectivityChangeMessage
            {
                IsConnected = e.IsConnected
            });
            UserNetworkType();
            Task.Delay(100);
        }

        /// <summary>
        /// Watches StateShare documents. The first one marked SessionTerminated triggers a logout,
        /// and the loop stops there, so one change event causes at most one logout.
        /// </summary>
        private void CheckStateForSessionTermination(object sender, RepoQueryChangedEventArgs<StateShare> e)
        {
            if (e == null || e.Results == null)
            {
                return;
            }

            foreach (KeyValuePair<string, StateShare> kvp in e.Results)
            {
                if (kvp.Value != null && kvp.Value.SessionTerminated)
                {
                    // The logout is not awaited; a failure is only logged from the continuation.
                    IoCRegistry.Locate<IAuthService>().Logout().ContinueWith(task =>
                    {
                        if (task?.Exception != null)
                        {
                            ErrorHandler.LogError(this, "Failure to logout", task.Exception);
                        }
                    });
                    break;
                }
            }
        }

        /// <summary>
        ///     Resets the manager.
        /// </summary>
        /// <returns>True if succeed, and false if failed.</returns>
        public bool Reset()
        {
            // Order matters here: the auth handler is detached and sync is stopped, with listeners
            // paused, before the repository is disposed and dropped.
            try
            {
                if (Repo != null)
                {
                    Repo.AuthChanged -= OnRepoAuthChanged;
                    _terminatorDocListener = null;
                    StopSync(true);
                    Repo.Dispose();
                    Repo = null;
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure is logged and reported as false; Repo may still be set afterwards.
                LogError("Failed to reset DocstoreManager", e);
                return false;
            }
        }

        /// <summary>
        ///     Configures channels for saving.
        /// </summary>
        /// <param name="userId">The unique user identifier, can be changed from UserLookupId</param>
        /// <param name="username">The username.</param>
        /// <param name="other">Other channels</param>
        public void ConfigureChannelsForSave(string userId, string username, params string[] other)
        {
            // Example: userId "u1", username "alice" and other {"c1"} give readable {alice, c1}
            // and writeable {u1, alice, c1}. userId is also passed as the third argument. Repo
            // must already be set, because it is used without a null check.
            List<string> readableChannels = new List<string> { username };

            List<string> writeableChannels = new List<string> { userId, username };
            if (other != null)
            {
                readableChannels.AddRange(other);
                writeableChannels.AddRange(other);
            }

            Repo.SetDefaultMetaData(readableChannels, writeableChannels, userId);
        }


        /// <summary>
        ///     Start the synchronization with the specified parameters
        /// </summary>
        /// <param name="cookie">The authentication cookie</param>
        /// <param name="doTwoStageSync">First perform a fast first sync</param>
        public bool StartSync(SyncSessionCookie cookie, bool doTwoStageSync)
        {
            // This check throws outside the try, so callers get ArgumentNullException rather than
            // a false result.
            if (cookie == null)
            {
                throw new ArgumentNullException("cookie", "Cannot start sync with null cookie");
            }

            _userName = cookie?.UserLookupId;

            try
            {
                // With an uninitialized repository the method returns false without starting
                // anything.
                if (IsInitialized())
                {
                    DoStartSync(doTwoStageSync, cookie, false);
                    return true;
                }
            }
            catch (Exception e)
            {
                // Adds the user id to the exception data before logging, then falls through to
                // return false.
                e.Data.Add("Username", _userName);
                LogError("Failed to start sync for user", e);
            }

            return false;
        }
        /// <summary>
        /// Picks the stage. An unfinished repository sync means the user-lookup stage. A finished
        /// one with slimSync set means the slim stage. Anything else means continuous sync. On a
        /// first login, StartSync reaches the lookup stage, its handler calls back here with
        /// slimSync true, and the slim handler calls back with false to reach continuous sync.
        /// </summary>
        private void DoStartSync(bool slimSync, SyncSessionCookie cookie, bool forceRestart)
        {
            lock (startSyncLock)
            {
                // if we are not forcing a restart and we are "ready" to leave the startup screen
                // AND the cookie session ID matches AND the value of IsAnonymous matches...
                if (!forceRestart && _isAlreadyOnMainContent
                    && Cookie?.SessionId == cookie?.SessionId
                    && Cookie?.IsAnonymous == cookie?.IsAnonymous)
                {
                    // we can skip starting the databse
                    return;
                }

                // set the new cookie
                Set(nameof(Cookie), ref _cookie, cookie);

                // Every stage authenticates with the session cookie; only Channels and
                // IsContinuous differ below.
                var options = new CookieAuthSyncOptions
                {
                    SessionCookie = cookie
                };

                var status = this.Repo.GetSyncStatus();

                // Tells the serializer whether a FHIR R4 upgrade is still needed, read again from
                // app preferences on each start.
                CouchbaseSerializer.IsFhirR4UpgradeRequired = !IoCRegistry.Locate<IAppPreferencesService>().IsFhirR4MigrationComplete();

                if (!status.IsSyncCompleted())
                {
                    // One-shot pull of only the user's lookup channel. FirstSyncStatusChanged
                    // moves on to the slim stage when this completes.
                    isuserLookupSyncDone = false;
                    options.IsContinuous = false;
                    options.Channels = new List<string>
                    {
                        cookie.UserLookupId
                    };
                    _isAlreadyOnMainContent = false;
                    // The start time is stored before the analytics event, so UserNetworkType,
                    // which is called while the event's data is built, already sees
                    // UserLookupSyncStart set.
                    this.Set(nameof(UserLookupSyncStart), ref this._syncUserLookupTimeStamp, DateTimeOffset.Now);
                    _analyticsService.TrackEventInBackground("Sync start - user lookup", new Dictionary<string, string>
                    {
                        { "User Network Type", UserNetworkType() },
                        { "DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                    });
                    this.Repo.SyncStatusChanged += this.FirstSyncStatusChanged;
                }
                else if (slimSync && status.IsSyncCompleted())
                {
                    // One-shot sync of the configured "init-channels". SlimSyncStatusChanged moves
                    // on to continuous sync when these complete.
                    isuserLookupSyncDone = true;
                    options.IsContinuous = false;
                    var channels = ConfigBuilder.GetAppConfiguration().GetJson<List<string>>("init-channels", null) ??
                                   new List<string>();

                    // check for null or empty channels
                    if (!channels.Any())
                    {
                        // report the issue, but don't crash the app - will just
                        // cause a longer sync
                        ErrorHandler.LogError(this, "No slim sync channels found for country: " + ConfigBuilder.SelectedCountry);
                    }
                    else
                    {
                        // store the channels being used
                        _slimSyncChannels = channels;
                    }

                    // The list is passed on even when empty; in that case _slimSyncChannels keeps
                    // its previous contents.
                    options.Channels = channels;
                    _isAlreadyOnMainContent = false;
                    this.Set(nameof(SlimSyncStart), ref this._slimSyncTimeStamp, DateTimeOffset.Now);
                    // Registers for AnalyticSyncMessage, so the first showing of the sync progress
                    // screen during this stage is recorded.
                    if (messageQueue != null)
                        messageQueue.Register<AnalyticSyncMessage>(this, HandleNewScreenSyncProgress);
                    _analyticsService.TrackEventInBackground("SlimSyncStart", new Dictionary<string, string>
                    {
                        { "User Network Type", UserNetworkType() },
                        { "DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                    });
                    this.Repo.SyncStatusChanged += this.SlimSyncStatusChanged;
                }
                else
                {
                    // go ahead and switch to full sync mode regardless
                    options.IsContinuous = true;
                    options.Channels = new List<string>();
                    // Only a continuous start made from the slim handler records SyncStart and
                    // watches for the first main sync; other calls skip this.
                    if (isFromSlimSync)
                    {
                        this.Set(nameof(SyncStart), ref this._syncTimeStamp, DateTimeOffset.Now);
                        this.Repo.SyncStatusChanged += this.SyncStatusChanged;
                    }
                    if (messageQueue != null)
                    {
                        // The analytics registration is dropped once the slim stage has finished.
                        if (isSlimSyncDone)
                        {
                            messageQueue.Unregister<AnalyticSyncMessage>(this);
                        }
                    }
                    // Marks continuous sync as reached, which lets a later DoStartSync with the
                    // same session return early.
                    _isAlreadyOnMainContent = true;
                }
                // When offline, the options, flags, cookie and handlers are still updated, but
                // sync itself is not started.
                if (_connectivity.IsConnected)
                {
                    // now start the actual sync
                    Repo.StartSync(options);
                }
            }
        }

        //This handler will subscribe the AnalyticNewScreenProgress event if sync is already completed.
        private void HandleNewScreenSyncProgress(AnalyticSyncMessage syncMessage)
        {
            // Runs on the main thread. The stored preference acts as a once-only guard: only a
            // message that arrives while it is empty stores the start time and sends the event.
            // SlimSyncStatusChanged later reads that stored time.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (String.IsNullOrEmpty(LocalPreferences.Get("AnalyticNewScreenProgressStart", string.Empty)))
                {
                    LocalPreferences.Set("AnalyticNewScreenProgressStart", syncMessage.SyncInProgressDisplayedStart.ToString());
                    _analyticsService.TrackEventInBackground("SyncInProgressDisplayed", new Dictionary<string, string>
                    {
                        { "DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                    });
                }
            });
        }

        //This network logic return the user network type during the sync progess bar 
        public string UserNetworkType()
        {
            // Returns "offline", "WiFi" or "Cellular". As a side effect it tracks and reports
            // switches between these types.
            string connectionType = string.Empty;

            // Check if connected to the internet, if not
            if(!_connectivity.IsConnected)
                connectionType = "offline";
            // Check for WiFi and if there is Internet to verify connection
            else if (_connectivity.IsWifiConnected)
                connectionType = "WiFi";
            else if (!_connectivity.IsWifiConnected)
                connectionType = "Cellular";

            if (string.IsNullOrEmpty(connectionType))
            {
                connectionType = "offline";
            }

            // The first call only records oldNetwork. A later call that sees a different type
            // stores it in newNetwork, while a matching type writes the same value back to
            // oldNetwork.
            if (!string.IsNullOrEmpty(oldNetwork) && !oldNetwork.Equals(connectionType))
            {
                newNetwork = connectionType;
            }
            else
            {
                oldNetwork = connectionType;
            }

            // Example: oldNetwork is "WiFi" and a call during the user-lookup stage sees
            // "Cellular". newNetwork becomes "Cellular", the switch event is sent, and oldNetwork
            // becomes "Cellular". A switch to offline is stored in newNetwork but not reported,
            // because IsConnected is false.
            if (!string.IsNullOrEmpty(oldNetwork) && !string.IsNullOrEmpty(newNetwork) && !oldNetwork.Equals(newNetwork) && _connectivity.IsConnected)
            {
                // Which event is sent depends on the static stage flags and on that stage's start
                // time being recorded. Once the slim stage is done, neither branch applies.
                if (!isuserLookupSyncDone && !isSlimSyncDone)
                {
                    if (UserLookupSyncStart.HasValue)
                    {

                        _analyticsService.TrackEventInBackground("NetworkSwitchedDuringUserLookup", new Dictionary<string, string>
                        {
                            { "Old Network", oldNetwork },
                            { "New Network", newNetwork },
                            {"DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                        });
                        oldNetwork = newNetwork;
                    }


                }
                if (isuserLookupSyncDone && !isSlimSyncDone)
                {
                    if (SlimSyncStart.HasValue)
                    {
                        _analyticsService.TrackEventInBackground("NetworkSwitchedDuringSlimSync", new Dictionary<string, string>
                        {
                            { "Old Network", oldNetwork },
                            { "New Network", newNetwork },
                            {"DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                        });
                        oldNetwork = newNetwork; 
                    }

                }              
            }
            return connectionType;
        }
        
        /// <summary>
        /// Completion handler for the slim stage. On completion it removes itself, sets the stage
        /// flags, and restarts into continuous sync using the cookie from the repository's current
        /// options. It then raises FirstSyncCompleted and reports the stage length. The cast
        /// expects those options to be the CookieAuthSyncOptions that DoStartSync set.
        /// </summary>
        private void SlimSyncStatusChanged(object sender, RepoSyncStatusChangedEventArgs e)
        {
            lock (startSyncLock)
            {
                syncStatus = e.DirectionalStatus;
                // When slim channels are stored, completion counts only when the reported channels
                // overlap them. Status events from other channel sets do not end this stage.
                if ((!_slimSyncChannels.Any() || e.DirectionalStatus.Channels.Any(x => _slimSyncChannels.Any(y => y == x))) && RepoSyncStatus.IsSyncCompleted(syncStatus))
                {

                    this.Set(nameof(SlimSyncEnd), ref this._slimSyncCompletedTimeStamp, DateTimeOffset.Now);
                    this.Repo.SyncStatusChanged -= this.SlimSyncStatusChanged;
                    // isFromSlimSync is true only during the nested DoStartSync call, which
                    // therefore subscribes SyncStatusChanged; it is cleared right afterwards.
                    isFromSlimSync = true;
                    isSlimSyncDone = true;
                    this.DoStartSync(false, ((CookieAuthSyncOptions)this.Repo.SyncOptions).SessionCookie, false);
                    this._firstSyncCompleted?.Invoke(this, new EventArgs());
                    if (this.SlimSyncEnd.HasValue && this.SlimSyncStart.HasValue)
                    {
                        // Example: a SlimSyncStart of 1,000 ms and a SlimSyncEnd of 4,500 ms in
                        // Unix time log a duration of 3,500 ms.
                        IoCRegistry.Locate<IRaygunService>().LogNetworkCall("slimsync",
                            this.SlimSyncEnd.Value.ToUnixTimeMilliseconds() - this.SlimSyncStart.Value.ToUnixTimeMilliseconds());
                    }

                    isFromSlimSync = false;
                    _analyticsService.TrackEventInBackground("SlimSyncEnd", new Dictionary<string, string>
                    {
                        { "User Network Type", UserNetworkType() },
                        { "DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                    });
                    if (this.SlimSyncEnd.HasValue && this.SlimSyncStart.HasValue)
                        _analyticsService.TrackEventInBackground("SlimSyncLength", new Dictionary<string, string>
                        {
                            { "Length of Time", (this.SlimSyncEnd.Value.ToUnixTimeMilliseconds() - this.SlimSyncStart.Value.ToUnixTimeMilliseconds()).ToString() },
                            { "DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                        });
                    // If the progress screen was shown during this stage, its stored start time is
                    // parsed back and sent with a SyncMessage that marks slim sync as complete.
                    var startTime = LocalPreferences.Get("AnalyticNewScreenProgressStart", string.Empty);
                    if (!String.IsNullOrEmpty(startTime))
                    {
                        AnalyticNewScreenProgressStart = (DateTimeOffset)Convert.ToDateTime(startTime);
                        if (AnalyticNewScreenProgressStart.HasValue)
                        {
                            IoCRegistry.Locate<IMessageQueue>()?.Send(new SyncMessage
                            {
                                IsSlimSyncComplete = true,
                                SyncInProgressDisplayedStart = AnalyticNewScreenProgressStart.Value
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completion handler for the user-lookup stage. It removes itself before calling
        /// DoStartSync with slimSync true, which now sees a finished status and starts the slim
        /// stage. It also raises FirstSyncCompleted, so subscribers hear that event after both
        /// one-shot stages.
        /// </summary>
        private void FirstSyncStatusChanged(object sender, RepoSyncStatusChangedEventArgs e)
        {
            lock (startSyncLock)
            {
                syncStatus = e.DirectionalStatus;
                if (RepoSyncStatus.IsSyncCompleted(syncStatus))
                {
                    this.Repo.SyncStatusChanged -= this.FirstSyncStatusChanged;

                    isFromSlimSync = false;
                    isuserLookupSyncDone = true;
                    this.DoStartSync(true, ((CookieAuthSyncOptions)this.Repo.SyncOptions).SessionCookie, false);
                    this._firstSyncCompleted?.Invoke(this, new EventArgs());

                    isFromSlimSync = false;
                    // UserLookupSyncEnd is set only after the slim stage has been started, so the
                    // reported length includes that start-up.
                    this.Set(nameof(UserLookupSyncEnd), ref this._syncUserLookupCompletedTimeStamp, DateTimeOffset.Now);
                    _analyticsService.TrackEventInBackground("Sync end - user lookup", new Dictionary<string, string>
                    {
                        { "User Network Type", UserNetworkType() },
                        { "DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                    });
                    if (this.UserLookupSyncEnd.HasValue && this.UserLookupSyncStart.HasValue)
                        _analyticsService.TrackEventInBackground("Sync Length - user lookup", new Dictionary<string, string>
                        {
                            { "Length of Time", (this.UserLookupSyncEnd.Value.ToUnixTimeMilliseconds() - this.UserLookupSyncStart.Value.ToUnixTimeMilliseconds()).ToString() },
                            { "DateTime", DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") }
                        });
                }
            }
        }

        /// <summary>
        /// Completion handler for the first continuous sync after a slim stage. Only the first
        /// completion is recorded: once SyncEnd is set, any further event just removes the handler.
        /// </summary>
        private void SyncStatusChanged(object sender, RepoSyncStatusChangedEventArgs e)
        {
            lock (startSyncLock)
            {
                syncStatus = e.DirectionalStatus;
                if (_syncCompletedTimeStamp.HasValue)
                {
                    this.Repo.SyncStatusChanged -= this.SyncStatusChanged;
                    return;
                }
                if (RepoSyncStatus.IsSyncCompleted(syncStatus))
                {
                    this.Set(nameof(SyncEnd), ref this._syncCompletedTimeStamp, DateTimeOffset.Now);
                    this.Repo.SyncStatusChanged -= this.SyncStatusChanged;
                    if (this.SyncEnd.HasValue && this.SyncStart.HasValue)
                    {
                        IoCRegistry.Locate<IRaygunService>().LogNetworkCall("firstMainSync",
                            this.SyncEnd.Value.ToUnixTimeMilliseconds() - this.SyncStart.Value.ToUnixTimeMilliseconds());
                    }
                    // Besides the static flag, a per-user preference keyed by "FirstMainSync" plus
                    // the user id is stored when a user document is found.
                    IsFirstMainSyncCompleted = true;

                    var user = IoCRegistry.Locate<IIdmUserProfileService>().GetUserDocSync();

                    if (user != null)
                        LocalPreferences.Set("FirstMainSync" + user.Id, true);

                    IoCRegistry.Locate<IMessageQueue>()?.Send(new SyncMessage
                    {
                        IsSlimSyncComplete = true,
                    });
                }
            }
        }

        /// <summary>
        /// The add accessor skips a handler that is already in the invocation list, so subscribing
        /// the same delegate twice still fires it once.
        /// </summary>
        private event EventHandler<EventArgs> _firstSyncCompleted;
        public event EventHandler<EventArgs> FirstSyncCompleted
        {
            add
            {
                if (_firstSyncCompleted == null || !_firstSyncCompleted.GetInvocationList().Contains(value))
                {
                    _firstSyncCompleted += value;
                }

            }

            remove
            {
                _firstSyncCompleted -= value;
            }
        }

        /// <summary>
        /// True only after continuous sync has been reached for a cookie whose lookup id equals the
        /// given username. False for a null username or when there is no cookie.
        /// </summary>
        public bool IsFirstSyncCompleted(string username)
        {
            lock (startSyncLock)
            {
                return _isAlreadyOnMainContent && Cookie != null && username != null && Cookie.UserLookupId == username;
            }
        }

        /// <summary>
        /// The stage handlers set these timestamps through ObservableObject.Set with the property
        /// name, so observers are notified without going through the protected setters.
        /// </summary>
        public DateTimeOffset? SlimSyncStart
        {
            get => _slimSyncTimeStamp;
            protected set => _slimSyncTimeStamp = value;
        }

        public DateTimeOffset? SlimSyncEnd
        {
            get => _slimSyncCompletedTimeStamp;
            protected set => _slimSyncCompletedTimeStamp = value;
        }


        public DateTimeOffset? SyncStart
        {
            get => _syncTimeStamp;
            protected set => _syncTimeStamp = value;
        }
        public DateTimeOffset? AnalyticNewScreenProgressStart
        {
            get => _analyticNewScreenProgressStart;
            protected set => _analyticNewScreenProgressStart = value;
        }

        public DateTimeOffset? SyncEnd
        {
            get => _syncCompletedTimeStamp;
            protected set => _syncCompletedTimeStamp = value;
        }


        public DateTimeOffset? UserLookupSyncStart
        {
            get => _syncUserLookupTimeStamp;
            protected set => _syncUserLookupTimeStamp = value;
        }

        public DateTimeOffset? UserLookupSyncEnd
        {
            get => _syncUserLookupCompletedTimeStamp;
            protected set => _syncUserLookupCompletedTimeStamp = value;
        }



        /// <summary>
        /// Null until the matching stage starts or ends. Neither Reset nor StopSync clears them, so
        /// SyncStatusChanged records the first main sync only once per instance.
        /// </summary>
        private DateTimeOffset? _slimSyncTimeStamp = null;
        private DateTimeOffset? _slimSyncCompletedTimeStamp = null;


        private DateTimeOffset? _syncTimeStamp = null;
        private DateTimeOffset? _analyticNewScreenProgressStart = null;
        private DateTimeOffset? _syncCompletedTimeStamp = null;

        private DateTimeOffset? _syncUserLookupTimeStamp = null;
        private DateTimeOffset? _syncUserLookupCompletedTimeStamp = null;

        /// <summary>
        /// An authorization error clears the cookie. This makes IsLoggedIn false and keeps the next
        /// DoStartSync from returning early.
        /// </summary>
        private void OnRepoAuthChanged(object sender, RepoAuthChangedEventArgs e)
        {
            if (e.IsAuthorizationError)
            {
                Set(nameof(Cookie), ref _cookie, null);
            }
        }

        /// <summary>
        /// Clears the cookie just as an authorization error does, with the same effect on
        /// IsLoggedIn and DoStartSync.
        /// </summary>
        public void OnSyncTokenExpired()
        {
            Set(nameof(Cookie), ref _cookie, null);
        }

        public virtual bool IsLoggedIn()
        {
            // Requires an initialized repository and a session cookie whose lookup id matches the
            // user passed to the last StartSync.
            return Repo != null && Repo.IsInitialized() &&
                   _userName != null && Cookie?.SessionId != null &&
                   _userName == Cookie.UserLookupId;
        }

        /// <summary>
        ///     Stop the synchronization with the specified parameter
        /// </summary>
        /// <param name="pauseDocChangeListeners">True to pause document change listeners, false otherwise</param>
        public void StopSync(bool pauseDocChangeListeners)
        {
            // The cookie is cleared even when Repo is null; with no cookie, a later DoStartSync
            // cannot take its early return.
            Set(() => Cookie, ref _cookie, null);

            if (Repo != null)
            {
                if (pauseDocChangeListeners)
                {
                    Repo.PauseAllDocumentChangeListeners();
                }

                Repo.StopSync();
            }
        }

        /// <summary>
        /// Deletes the local store. Errors from stopping sync are swallowed so the delete still
        /// runs. A held repository has its store deleted and its reference dropped. Otherwise a
        /// temporary repository is located only for the delete and is disposed by the using block.
        /// </summary>
        public void DeleteDatabaseFile()
        {
            // try to stop the docstore and remove first         
            try
            {
                StopSync(true);
            }
            catch (Exception)
            {
                // ignore it
            }

            // reference exists, so we will dispose it after deleting the store
            if (Repo != null)
            {
                Repo.DeleteLocalStore();
                Repo = null;
            }
            // create temp repo
            else
            {
                using (var repo = IoCRegistry.Locate<IRepositoryService>())
                {
                    if (repo != null)
                    {
                        repo.DeleteLocalStore();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// ErrorHandler is located on each call; if none is registered, the error is not logged.
        /// </summary>
        protected virtual void LogError(string message, Exception e = null)
        {
            ErrorHandler?.LogError(this, message, e);
        }
    }
}
