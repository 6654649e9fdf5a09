/*
 * Builds analytics events enriched with session, user, device and locale data, and persists them
 * through Repo either directly or via an in-memory queue. AddEvent saves at once only for a
 * logged-in user, an event with an id and its own channels; everything else is queued. A loop
 * started on a background task in the constructor drains the queue every five seconds, rebuilding
 * user data before each save and backing off after failures. CreateSession keeps a session key
 * that stamps events until backgrounding, and Stop ends the loop and saves the queue as one batch.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.EventLogService;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.IDM.Mobile.Services.Auth;

namespace LANBEREX.IDM.Mobile.Services.Analytics
{
    public class AnalyticsService : ServiceBase, IAnalyticsService
    {
        /// <summary>
        /// Marks that no session is running; events built in that state carry -1 as their session
        /// id.
        /// </summary>
        private const int SessionKeyDefault = -1;
        private readonly IEventLogService _eventLogService;
        private static IDocstoreManager DocstoreManager => IoCRegistry.Locate<IDocstoreManager>(bestEffort:true);
        /// <summary>
        /// Shared by AddEvent callers and the background loop, hence a concurrent queue; entries
        /// live only in memory until saved.
        /// </summary>
        private ConcurrentQueue<AmplitudeEventLogEntry> Queue { get; }
        /// <summary>
        /// Cleared only by Stop; the loop and DoSaveEvent check it so no loop save starts
        /// afterwards.
        /// </summary>
        private bool _isLogLoopEnabled = true;
        private long _currentSessionKey = SessionKeyDefault;

        public AnalyticsService(IErrorHandler errorHandler, IEventLogService eventLogService) : base(errorHandler)
        {
            Queue = new ConcurrentQueue<AmplitudeEventLogEntry>();
            Task.Run(SaveLogLoop);
            _eventLogService = eventLogService;
        }

        /// <summary>
        /// Each pass waits 5 s, then dequeues until the queue is empty, the loop is disabled or
        /// five saves in a row fail. A failed entry returns to the tail and the loop waits 3000 ms
        /// times the failure count (3, 6, 9, 12, 15 s); after the fifth the pass ends and the next
        /// pass starts the count again. Any success resets the count.
        /// </summary>
        private async Task SaveLogLoop()
        {
            while (_isLogLoopEnabled)
            {
                try
                {
                    await Task.Delay(5000);
                    var saveFailures = 0;

                    while (_isLogLoopEnabled && saveFailures < 5 && Queue.TryDequeue(out var next))
                    {
                        // An entry without its own channels is only attempted when Repo has
                        // default channels; otherwise it counts as a failure and is requeued.
                        if (next.Channels == null || !next.Channels.Any())
                        {
                            if (Repo.GetDefaultChannels() == null || !Repo.GetDefaultChannels().Any())
                            {
                                saveFailures++;
                                Queue.Enqueue(next);
                                await Task.Delay(3000 * saveFailures);
                                continue;
                            }
                        }
                        
                        var result = await DoSaveEvent(next, isLogLoop: true);
                        if (result)
                        {
                            saveFailures = 0;
                        }
                        else
                        {
                            saveFailures++;
                            Queue.Enqueue(next);
                            await Task.Delay(3000 * saveFailures);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogError("Error Processing Analytics Events", e);
                }
            }
        }
        
        /// <summary>
        /// Returns true only when a user is logged in, the user document is an IdmUser, Repo is
        /// initialized and SaveAsync succeeds; every other path, any exception included, returns
        /// false so the loop requeues the entry.
        /// </summary>
        private async Task<bool> DoSaveEvent(AmplitudeEventLogEntry next, bool isLogLoop)
        {
            try
            {
                // Gives an id to an entry built before login; it is replaced by the user-based id
                // below once a user is found.
                if (next.Id == null)
                {
                    next.Id = Guid.NewGuid().ToString();
                }

                if (DocstoreManager.IsLoggedIn())
                {
                    if (UserProfileService.GetUserDocUnsafe() is IdmUser user)
                    {
                        // Clearing the properties lets GetUserInfo rebuild them from the current
                        // user, since its Dictionary.Add calls would throw on keys the entry
                        // already holds.
                        next.UserProperties = null;
                        await GetUserInfo(next);
                        next.SubjectId = user.Id;
                        next.Id = EventLogEntry.CreateId(user);
                        if (Repo.IsInitialized())
                        {
                            // After Stop, a loop save is skipped and counts as failed, since Stop
                            // saves the queue itself.
                            if (isLogLoop && !_isLogLoopEnabled)
                            {
                                LogInfo("Preventing saving analytics event when log loop is disabled");
                            }
                            else
                            {
                                return await Repo.SaveAsync(next);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // IGNORE - NO HEALTH CONEXT
            }
            return false;
        }
        
        
        /// <summary>
        ///     Saving a session start or end event
        /// </summary>
        public async Task CreateSession(AnalyticsSessionType option, string appStateManagerState)
        {
            // Offline, no session event is recorded and the session key is left unchanged.
            if (ConnectivityService.IsConnected)
            {
                AmplitudeEventLogEntry message;
                switch (option)
                {
                    case AnalyticsSessionType.ApplicationLaunch:
                        // The launch time in Unix milliseconds becomes the session key, set before
                        // building so the launch event carries it.
                        _currentSessionKey = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                        
                        message = await BuildBaseEvent("App Launched", new Dictionary<string, string>()
                        {
                            {"AppState", appStateManagerState},
                        });
                        break;
                    case AnalyticsSessionType.ApplicationBackground:

                        // The event is built and Session Length computed before the key is reset,
                        // so both refer to the ending session; launched at 1,000,000 ms and
                        // backgrounded at 1,090,000 ms gives Session Length 90000.
                        message = await BuildBaseEvent("App Backgrounded", null);
                        message.EventProperties = new Dictionary<string, string>()
                        {
                            {"Session Length", GetSessionLength()},
                            {"AppState", appStateManagerState},
                        };
                        _currentSessionKey = SessionKeyDefault;
                        break;
                    // Any other option records an Unknown Event without touching the session key.
                    default:
                        message = await BuildBaseEvent("Unknown Event", null);
                        break;
                }

                await AddEvent(message);
            }
        }

        /// <summary>
        ///     Track an individual event. 
        /// </summary>
        public async Task TrackEvent(string eventType, Dictionary<string, string> eventProperties)
        {
            AmplitudeEventLogEntry message = await BuildBaseEvent(eventType, eventProperties);

            await AddEvent(message);
        }

        /// <summary>
        /// Null or empty event types are not forwarded to the event log service.
        /// </summary>
        private void TrackAnalyticsEvents(string eventType)
        {
            if (!string.IsNullOrEmpty(eventType))
            {
                _eventLogService.LogEvent(eventType);
            }
        }

        /// <summary>
        /// TrackEvent is not awaited; a failure is logged with the event type added to the
        /// exception data, and the type is also sent to the event log service right away.
        /// </summary>
        public void TrackEventInBackground(string eventType, Dictionary<string, string> eventProperties = null)
        {
            TrackEvent(eventType, eventProperties).ContinueWithExceptionHandler(exception =>
            {
                exception?.Data.Add("eventType", eventType);
                LogError($"Failed to track event", exception);
            });
            TrackAnalyticsEvents(eventType);
        }

        /// <summary>
        /// With no user document only an empty UserId is set. Otherwise fills UserId, Email
        /// Verification, the support identifier, Email Domain and Email-Opt-In from a cached auth
        /// token, Region, and one property per user tag type.
        /// </summary>
        private async Task GetUserInfo(AmplitudeEventLogEntry eventMessage)
        {
            var user = UserProfileService.GetUserDocUnsafe();
            if (user is null)
            {
                eventMessage.UserId = string.Empty;
                return;
            }

            eventMessage.UserId = user?.Id;
            var userLookup = UserProfileService.GetUserLookupUnsafe();
            if (eventMessage.UserProperties == null)
            {
                eventMessage.UserProperties = new Dictionary<string, string>();
            }
            eventMessage.UserProperties.Add("Email Verification", user?.EmailVerification.ToString());

            if (userLookup != null)
            {
                eventMessage.AddSupportIdentifier(userLookup.SupportIdentifier);
            }

            // The auth client is optional; without it or a cached token the email properties are
            // left out.
            var authClient = IoCRegistry.Locate<IBdAuthClient>(bestEffort:true);
            if (authClient != null)
            {
                var cachedAuthToken = await authClient.GetCachedAuthToken();
                if (cachedAuthToken != null)
                {
                    eventMessage.UserProperties.Add("Email Domain", cachedAuthToken.EmailDomain);
                    if (cachedAuthToken.IsEmailOptInEnabled != null)
                    {
                        eventMessage.UserProperties.Add("Email-Opt-In",
                            cachedAuthToken.IsEmailOptInEnabled.Value.ToString());
                    }
                }
            }

            var country = ConfigBuilder.SelectedCountry;
            eventMessage.UserProperties.Add("Region", country);
            
            if (user.Tags != null)
            {
                foreach (var tag in user.Tags)
                {
                    if (tag != null)
                    {
                        if (tag.Type == null)
                        {
                            LogWarning("User tag type is null");
                            continue;
                        }

                        // Tags sharing a type are joined into one value: type X with value A, then
                        // type X with value B, gives X = "A, B". A tag type equal to an earlier
                        // key such as Region is merged with it the same way.
                        string tagValue;
                        if (eventMessage.UserProperties.ContainsKey(tag.Type))
                        {
                            eventMessage.UserProperties.TryGetValue(tag.Type, out var existing);
                            tagValue = (existing + ", " + tag.Value);
                            eventMessage.UserProperties.Remove(tag.Type);
                        }
                        else
                        {
                            tagValue = tag.Value;
                        }

                        eventMessage.UserProperties.Add(tag.Type, tagValue);
                    }
                }
            }
        }

        /// <summary>
        /// Stamps the event with the current Unix-millisecond time and session key, user data,
        /// device details, advertising id and language. The id stays unset when no IdmUser is
        /// loaded, which makes AddEvent queue the event.
        /// </summary>
        private async Task<AmplitudeEventLogEntry> BuildBaseEvent(string eventType, Dictionary<string, string> eventProperties)
        {
            var message = new AmplitudeEventLogEntry
            {
                Time = Convert.ToInt64(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()),
                EventType = eventType,
                EventProperties = eventProperties,
                SessionId = _currentSessionKey
            };

            if (message.SessionId == 0)
            {
                LogError("The session ID of the amplitude event was zero");
            }

            await GetUserInfo(message);

            if (UserProfileService.GetUserDocUnsafe() is IdmUser user)
            {
                message.SubjectId = user.Id;
                message.Id = EventLogEntry.CreateId(user);
            }

            message.AppVersion = SystemInfoService.GetApplicationVersion();
            message.DeviceId = SystemInfoService.GetDeviceId();
            message.DeviceBrand = SystemInfoService.GetDeviceBrand();
            message.DeviceModel = SystemInfoService.GetDeviceModel();
            message.DeviceManufacturer = SystemInfoService.GetDeviceManufacturer();
            message.OsName = SystemInfoService.GetOsName();
            message.OsVersion = SystemInfoService.GetOsVersion();
            message.Platform = SystemInfoService.GetOsName();
            // Any failure reading the advertising id is ignored, leaving Idfa and Adid unset.
            try
            {
                PopulateAdvertisingId(message);
            }
            catch (Exception)
            {
            }
            
            // Amplitude will automatically determine the device IP address and use that for Geo-IP location lookup.
            message.Ip = null;
            // Falls back to en-US when no localizer or culture is available.
            var language = Localize?.GetCurrentCultureInfo()?.Name ?? "en-US";
            message.Language = language;
            return message;
        }

        private static void PopulateAdvertisingId(AmplitudeEventLogEntry message)
        {
            var _advertisingService = IoCRegistry.Locate<IAdvertisingService>(bestEffort: true);
            message.Idfa = message.Adid = _advertisingService.GetAdvertisingID();
        }

        /// <summary>
        /// Returns true on every path, since a skipped, failed or throwing direct save falls back
        /// to queuing the event for the loop.
        /// </summary>
        private async Task<bool> AddEvent(AmplitudeEventLogEntry message)
        {
            var saveResult = false;
            try
            {
                // Events built while logged out or without an id are left for the loop, which
                // fills in user data and the id at save time.
                if (!DocstoreManager.IsLoggedIn() || message.Id == null)
                {
                    Queue.Enqueue(message);
                    saveResult = true;
                }
                else if (message.Channels == null || !message.Channels.Any())
                {
                    Queue.Enqueue(message);
                    saveResult = true;
                }
                else
                {
                    saveResult = await Repo.SaveAsync(message);
                    if (!saveResult)
                    {
                        Queue.Enqueue(message);
                        saveResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Queue.Enqueue(message);
                saveResult = true;
                LogError($"Could not log analytics event.", ex);
            }

            return saveResult;
        }

        /// <summary>
        /// Session length in milliseconds as text. With no session key, the app wake-up time is
        /// stored as the key and used as the start, though the event built just before still
        /// carries -1.
        /// </summary>
        private string GetSessionLength()
        {
            if (_currentSessionKey.Equals(SessionKeyDefault))
            {
                _currentSessionKey = AppStateManager.WakeUpDateTimeOffset.ToUnixTimeMilliseconds();
            }

            var diff = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - _currentSessionKey;
            return diff.ToString();
        }

        /// <summary>
        /// Disables the loop, then saves a snapshot of the queued entries in one batch and returns
        /// the batch result; the entries stay in the queue.
        /// </summary>
        public bool Stop()
        {
            _isLogLoopEnabled = false;
            return Repo.SaveBatch(Queue?.ToArray(), true, true);
        }
    }
}
