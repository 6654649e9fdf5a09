/*
 * Queues log entries that are at or above MinLevel, or marked with the ToCouchbaseKey property,
 * and saves them in batches to a per-user, per-device StructuredLog document. WriteOut runs on the
 * logging thread and only enqueues. A background loop started in the constructor wakes every five
 * seconds, loads or creates the document once a repository and user exist, drains the queue into
 * it and saves. The threshold starts at Error and is replaced by the user preference once the
 * document is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LANBEREX.Common.Mobile.Core;
using Newtonsoft.Json;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Mobile;
using Microsoft.Extensions.Logging;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using CommonServiceLocator;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Services.Data;
using System.Collections.Concurrent;

namespace LANBEREX.IDM.Mobile.Utils.Log
{
    public class CouchbaseSink : BaseLogSink
    {
        private StructuredLog _log;
        private Task saveTask;
        /// <summary>
        /// Each access resolves through IoCRegistry.Locate with its defaults, so a missing
        /// registration throws inside the save loop's try block.
        /// </summary>
        private IRepositoryService _repo => IoCRegistry.Locate<IRepositoryService>();
        private ISystemInfoService _info => IoCRegistry.Locate<ISystemInfoService>();
        private IIdmUserProfileService _userService => IoCRegistry.Locate<IIdmUserProfileService>();
        IAppPreferencesService _prefs => IoCRegistry.Locate<IAppPreferencesService>();

        /// <summary>
        /// Concurrent because WriteOut and the save loop run on different threads.
        /// </summary>
        private ConcurrentQueue<StructuredLogEntry> queue = new ConcurrentQueue<StructuredLogEntry>();

        public CouchbaseSink()
        {
            if (saveTask == null)
            {
                saveTask = Task.Run(() => SaveLogLoop());
            }

            MinLevel = LogLevel.Error;
        }

        public static string ToCouchbaseKey = "SendToCB";

        public static string ToCouchbaseValue = "ToCB";

        public static string RemoveToCBParam(string message)
        {
            // The key is removed first because the value is a substring of it: removing the value
            // first would turn "SendToCB" into "Send".
            return message.Replace(CouchbaseSink.ToCouchbaseKey, "").Replace(CouchbaseSink.ToCouchbaseValue, "");
        }

        public override void WriteOut(LogEntry entry)
        {
            StructuredLogEntry logEntry = new StructuredLogEntry()
            {
                Level = (int)entry.Level,
                Message = RemoveToCBParam(entry.Message),
                When = entry.TimeStamp
            };

            logEntry.Properties = new Dictionary<string, string>();
            bool force = false;
            if (entry.Properties != null)
            {
                foreach (KeyValuePair<string, object> keyValue in entry.Properties.AsObjectDictionary() ?? new Dictionary<string, object>())
                {
                    // LogCB adds this marker through GenericForceToSink; it forces the entry past
                    // MinLevel and is not stored as a property.
                    if (keyValue.Key == ToCouchbaseKey)
                    {
                        force = true;
                    }
                    else
                    {
                        logEntry.Properties.Add(keyValue.Key, keyValue.Value?.ToString());
                    }
                }
            }

            if (entry.Level >= MinLevel || force)
            {
                queue.Enqueue(logEntry);
            }
        }

        private async Task SaveLogLoop()
        {
            while (true)
            {
#pragma warning disable CA1031 // Do not catch general exception types
                try
                {
                    await Task.Delay(5000);
                    if (_log == null)
                    {
                        await LoadOrCreateLogAsync();
                    }

                    // With no repository or user yet, entries stay queued and are retried on the
                    // next pass.
                    if (_log == null)
                    {
                        continue;
                    }

                    int entriesWritten = 0;
                    StructuredLogEntry entry = null;
                    while (queue.TryDequeue(out entry))
                    {
                        _log.AddEntry(entry);
                        entriesWritten += 1;
                    }

                    // Entries drained while the repository is not initialized stay in _log and are
                    // saved by a later pass that drains at least one entry.
                    if (entriesWritten > 0 && _repo != null && _repo.IsInitialized())
                    {
                        _repo.Save(_log);
                    }
                }
                catch (Exception e)
                {
                    //just suppress - we don't want a sink failure to cause a crash ... Just best effort on the log
                }
                finally
                {
#pragma warning restore CA1031 // Do not catch general exception types
                }
            }
        }

        private async Task LoadOrCreateLogAsync()
        {
            if (_repo == null || !_repo.IsInitialized())
            {
                return;
            }

            var user = _userService.GetUserDocUnsafe();
            if (user == null)
            {
                return;
            }

            // Reuses the stored document for this user and device id, and creates one only when
            // none exists.
            _log = _repo.Get<StructuredLog>(StructuredLog.CreateId(user, _info?.GetDeviceId()));
            if (_log == null)
            {
                _log = new StructuredLog(user, _info?.GetDeviceId());
            }

            UserAppPreferences prefs = await _prefs.GetAppPreferences();
            // From here on, the preference rather than the constructor's Error default decides
            // which unforced entries are queued.
            MinLevel = (LogLevel)prefs?.CouchbaseLogSinkMinLevel;
        }
    }
}
