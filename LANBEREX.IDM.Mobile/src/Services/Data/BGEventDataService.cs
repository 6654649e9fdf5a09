/*
 * Stores a user's blood glucose readings in one BGEvents document per calendar month, read and
 * written through Repo, and migrates legacy GlucoseEvent documents into that form. Writes and
 * deletes take the base-class lock, then load or create the month document, change it and save it.
 * They also clear the cached latest reading when it may now be out of date. Reads walk month
 * documents backwards from a given date and convert entries to the preferred unit. Migration
 * expects the server document count to be fetched first, then processes batches of legacy
 * documents and reports a percentage and the migration status through preferences.
 */
using LANBEREX.Docstore;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Hl7.Fhir.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace LANBEREX.IDM.Mobile.Services.Data
{
#pragma warning disable CA1822
    /// <summary>
    /// Holds state shared across calls: the cached latest reading, which GetLastAsync fills and
    /// writes clear, and _countDoc, which links the count fetch to the Wi-Fi rule and the progress
    /// figure.
    /// </summary>
    public class BGEventDataService : ServiceBase, IBGEventDataService
    {
        /// <summary>
        /// Resolved from the IoC registry on every access instead of being kept in a field; used
        /// only once a migration has finished.
        /// </summary>
        private IFhirR4MigrationService fhirR4MigrationService => IoCRegistry.Locate<IFhirR4MigrationService>();

        /// <summary>
        /// Latest reading returned by GetLastAsync; null means it is not known, so the next call
        /// searches the month documents again.
        /// </summary>
        private BloodGlucoseLogEntry? _cachedLatestRecord;
        private ServiceOptions _serviceOptions;
        private string _authKey;
        /// <summary>
        /// Server count of legacy GlucoseEvent documents, set only by GetDocumentCountAsync;
        /// CanContinueCleanup and the progress percentage read it, so the count should be fetched
        /// before either migration method runs.
        /// </summary>
        private int _countDoc;
        /// <summary>
        /// Above this many legacy documents, migration continues only on Wi-Fi.
        /// </summary>
        private readonly int DocumentSpikeLimit = 1000;
        private int totalFhirDocs = 0;

        /// <summary>
        /// Read from app configuration on first access and reused afterwards; AuthKey follows the
        /// same pattern.
        /// </summary>
        public ServiceOptions ServiceOptions => _serviceOptions ?? (_serviceOptions = ConfigBuilder.GetAppConfiguration().GetJson<ServiceOptions>("appconfiguration-service-options"));
        public string AuthKey => _authKey ?? (_authKey = ConfigBuilder.GetAppConfiguration().GetString("management-auth-key"));

        /// <summary>
        /// Last percentage computed by a migration loop; the same value is passed to that loop's
        /// Progress callback.
        /// </summary>
        public double BGMigrationProgress { get; set; }

        /// <summary>
        /// Unit that readings are converted to when read back; milligrams per deciliter when no
        /// preference is set.
        /// </summary>
        public UnitOfMeasure PreferredBgUnit => AppPreferencesService.GetPreferredBgUnit() ?? UnitOfMeasure.MilligramsPerDeciliter;

        public BGEventDataService()
        {
        }

        /// <summary>
        /// Wraps the single entry in a list so that locking, cache clearing and saving all go
        /// through the list overload.
        /// </summary>
        public async Task<bool> LogAsync(BloodGlucoseLogEntry entry, DateTimeOffset dateTime, FhirEventDevice source)
        {
            return await LogAsync(new List<BloodGlucoseLogEntry> { entry }, dateTime, source);
        }

        /// <summary>
        /// Every entry goes into the document for the month of dateTime, not of each entry's own
        /// timestamp. Returns true when the document was saved or when Log reported no change, and
        /// false only when an exception was caught.
        /// </summary>
        public async Task<bool> LogAsync(List<BloodGlucoseLogEntry> entries, DateTimeOffset dateTime, FhirEventDevice source)
        {
            // Taken before the month document is loaded and released in finally, so the load,
            // change and save all run while the lock is held.
            await Lock();

            try
            {
                var user = await UserProfileService.GetUserDoc();

                // The id is derived from the user plus month and year, giving one document per
                // user per month.
                var id = BGEvents.CreateId(user, dateTime.Month, dateTime.Year);
                var record = await Repo.GetAsync<BGEvents>(id);
                // The first reading in a month creates that month's document.
                if (record == null)
                {
                    record = new BGEvents(user, dateTime.Month, dateTime.Year);
                }

                // The document is saved only when Log reports a change.
                if (record.Log(entries, source))
                {
                    if (_cachedLatestRecord != null)
                    {
                        var latestMonth = new DateTime(_cachedLatestRecord.DateTime.Year, _cachedLatestRecord.DateTime.Month, 1);
                        var thisMonth = new DateTime(dateTime.DateTime.Year, dateTime.DateTime.Month, 1);
                        // Compares whole months only. With a cached latest reading in May, logging
                        // into April keeps the cache, while logging into May or June clears it
                        // because the new entry may be the newest.
                        if (thisMonth >= latestMonth)
                        {
                            InvalidateLatestCachedRecord();
                        }
                    }

                    await Repo.SaveAsync(record);
                }

                return true;
            }
            catch (Exception ex)
            {
                var message = $"error logging BG series";
                LogError(message, ex);
            }
            finally
            {
                ReleaseLock();
            }
            return false;
        }

        /// <summary>
        /// Returns the newest reading across all month documents, or null when there is none or a
        /// lookup throws. The result stays cached until a write or delete clears it, and
        /// forceRefresh bypasses the cache.
        /// </summary>
        public async Task<BloodGlucoseLogEntry?> GetLastAsync(bool forceRefresh = false)
        {
            try
            {
                if (!forceRefresh && _cachedLatestRecord != null)
                {
                    return _cachedLatestRecord;
                }

                // With no BGEvents documents at all, the month walk is skipped entirely.
                if (Repo.CountDocumentsOfType<BGEvents>() == 0)
                {
                    _cachedLatestRecord = null;
                    return null;
                }

                var user = await UserProfileService?.GetUserDoc();

                // Lower bound of the backward walk; months before this are never searched.
                DateTimeOffset start = new DateTimeOffset(2018, 01, 01, 0, 1, 1, new TimeSpan());
                DateTimeOffset end = TimeProvider.CurrentDateTime;

                // Checks the current month first, then each earlier month, stopping at the first
                // month that has entries and taking the newest entry in it.
                while (start <= end)
                {
                    var id = BGEvents.CreateId(user, end.Month, end.Year);
                    var result = await Repo.GetAsync<BGEvents>(id);
                    var entries = result?.GetAll(PreferredBgUnit);

                    if (result != null && entries != null && entries.Any())
                    {
                        var mostRecent = entries.OrderByDescending(x => x.DateTime).FirstOrDefault();
                        _cachedLatestRecord = mostRecent;
                        return mostRecent;
                    }

                    end = end.AddMonths(-1);
                    // Moves end to midnight UTC on the last day of the previous month. For
                    // example, 15 March 2024 becomes 29 February 2024 and then 31 January 2024.
                    end = DateTime.SpecifyKind(new DateTime(end.Year, end.Month, DateTime.DaysInMonth(end.Year, end.Month)), DateTimeKind.Utc);
                }
            }
            catch (Exception ex)
            {
                LogError("error fetching last BG record", ex);
            }
            // Reached when the walk finds no entries or an exception is caught; clearing the cache
            // makes the next call search again.
            _cachedLatestRecord = null;
            return null;
        }

        /// <summary>
        /// Looks only in the month document of dateTime for a reading with exactly that timestamp,
        /// and returns null when nothing matches or an error is caught.
        /// </summary>
        public async Task<BloodGlucoseLogEntry?> GetAsync(DateTimeOffset dateTime)
        {
            try
            {
                var id = BGEvents.CreateId(await UserProfileService?.GetUserDoc(), dateTime.Month, dateTime.Year);
                var result = await Repo.GetAsync<BGEvents>(id);
                if (result != null)
                {
                    if (result.GetAll(PreferredBgUnit)?.Count() > 0)
                    {
                        // DateTimeOffset equality compares instants, so the same moment expressed
                        // with a different offset still matches.
                        return result.GetAll(PreferredBgUnit)?.Where(x => x.DateTime == dateTime).FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("error fetching BG record", ex);
            }
            return null;
        }

        /// <summary>
        /// Collects readings between startTime and endTime, both inclusive, walking month documents
        /// from endTime's month back to startTime's month. When source is given, only that device's
        /// readings are kept.
        /// </summary>
        public async Task<IEnumerable<BloodGlucoseLogEntry>> GetAsync(DateTimeOffset startTime, DateTimeOffset endTime, FhirEventDevice source)
        {
            var result = new List<BloodGlucoseLogEntry>();

            // While legacy records are being migrated, returns an empty list instead of reading
            // month documents that migration is still writing.
            if (AppPreferencesService.BGMigrationStatus == BGMigrationStatus.InProgress)
            {
                return result;
            }

            try
            {
                var user = await UserProfileService?.GetUserDoc();

                while (startTime < endTime)
                {
                    var id = BGEvents.CreateId(user, endTime.Month, endTime.Year);
                    var log = await Repo.GetAsync<BGEvents>(id);
                    if (log != null)
                    {
                        if (log.GetAll(PreferredBgUnit)?.Count() > 0)
                        {
                            // A null source takes readings from every device; otherwise Get
                            // selects them by the device id.
                            if (source == null)
                                result.AddRange(log.GetAll(PreferredBgUnit).Where(x => x.DateTime >= startTime && x.DateTime <= endTime));
                            else
                            {
                                result.AddRange(log.Get(source.Id, PreferredBgUnit).Where(x => x.DateTime >= startTime && x.DateTime <= endTime));
                            }
                        }
                    }
                    endTime = endTime.AddMonths(-1);
                    // Moves to 23:59:59 on the last day of the previous month, so each earlier
                    // month is filtered up to its end. For example, with startTime 5 March and
                    // endTime 10 April, April is read, then endTime becomes 31 March 23:59:59 and
                    // March is read; after that endTime falls to the end of February and the loop
                    // stops. The new DateTime has no kind, so its offset comes from the local time
                    // zone.
                    endTime = new DateTime(endTime.Year, endTime.Month, DateTime.DaysInMonth(endTime.Year, endTime.Month), 23, 59, 59);
                }
            }
            catch (Exception ex)
            {
                LogError("Error fetching BG log entries (1)", ex);
            }
            return result;
        }

        /// <summary>
        /// Removes the reading with recordId from the month document for timestamp. Returns what
        /// Remove reported, or false when that month has no document or an error is caught.
        /// </summary>
        public async Task<bool> DeleteAsync(string recordId, DateTimeOffset timestamp)
        {
            await Lock();

            try
            {
                var id = BGEvents.CreateId(await UserProfileService?.GetUserDoc(), timestamp.Month, timestamp.Year);
                var record = await Repo.GetAsync<BGEvents>(id);
                if (record != null)
                {
                    var result = record.Remove(recordId);
                    if (result)
                    {
                        // The cache is out of date only when the removed reading is the cached one
                        // itself.
                        if (_cachedLatestRecord?.Id == recordId)
                        {
                            InvalidateLatestCachedRecord();
                        }

                        // The document is saved only when something was removed.
                        await Repo.SaveAsync(record);
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                LogError("error deleting BG event", ex);
            }
            finally
            {
                ReleaseLock();
            }

            return false;
        }

        #region Private/Protected
        /// <summary>
        /// this method is only applicable to legacy GlucoseEvent logging
        /// </summary>
        /// <param name="events"></param>
        /// <param name="timestamp"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        private async Task<bool> LogAsync(List<GlucoseEvent> events, DateTimeOffset timestamp, FhirEventDevice source)
        {
            // Converts each legacy event into a log entry in the preferred unit, keeping its id
            // and timestamp, then hands them all to the list overload in one call under one lock.
            var prefs = AppPreferencesService.GetPreferredBgUnit();
            var convertedEnteries = new List<BloodGlucoseLogEntry>();

            foreach (var ev in events)
            {
                convertedEnteries.Add(new BloodGlucoseLogEntry
                {
                    Id = ev.Id,
                    DateTime = ev.TimeStamp.Value,
                    Quantity = ev.GetValueAsQuantity(prefs)
                });
            }

            // The month document is chosen from timestamp, not from each event's own time.
            return await LogAsync(convertedEnteries, timestamp, source);
        }


        /// <summary>
        /// "Used only for supporting legacy GlucoseEvent"
        /// Do we have data to be migrated from GlucoseEvent -> BGEvent
        /// </summary>
        /// <returns>true in case GlucoseEvents are encountered.</returns>
        public bool DoWeHaveLegacyDocs()
        {
            // get all legacy glucose events
            var glucoseEvents = Repo.GetAllDocumentsOfType<GlucoseEvent>(1);

            // A null result and an empty result both mean no legacy documents remain; this decides
            // whether migration is marked Done.
            if (glucoseEvents == null || glucoseEvents.Any() != true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the number of legacy GlucoseEvent documents the server reports for this user.
        /// The count is fetched once and kept in local preferences per user id; on error, whatever
        /// _countDoc already held is returned.
        /// </summary>
        public async Task<int> GetDocumentCountAsync()
        {
            try
            {

                var idmUser = await UserProfileService?.GetUserDoc();
                // Reads configuration directly instead of using ServiceOptions and AuthKey; the
                // query sends the lower-case document type and the user's SubjectId.
                var Url = ConfigBuilder.GetAppConfiguration().GetJson<ServiceOptions>("appconfiguration-service-options")?.BaseUrl?.Url + "/servicemanager" + "/GetDocTypeCount?docType=" + ("GlucoseEvent").ToLower() + "&idmUserId=" + idmUser.SubjectId;
                var authkey = ConfigBuilder.GetAppConfiguration().GetString("management-auth-key");

                //count of document are kept as a key in local pref with a $"TotalCount{userProfile.Id}" so that if user kills the app, count persists in key. 
                if (LocalPreferences.Get($"TotalCount{idmUser.Id}", 0) == 0)
                {
                    var count = await RestService.Get<int>(Url, authkey, RestOptions.IgnoreAndLogFailure);
                    _countDoc = count;
                    LocalPreferences.Set($"TotalCount{idmUser.Id}", _countDoc);
                }
                else
                {
                    _countDoc = LocalPreferences.Get($"TotalCount{idmUser.Id}", 0);
                }
            }
            catch (Exception ex)
            {
                LogError("Failed to find document count for glucoseevent", ex);
            }
            return _countDoc;
        }

        /// <summary>
        /// With more than 1000 legacy documents, for example 1500, migration continues only while
        /// Wi-Fi is connected; with 1000 or fewer it may always continue.
        /// </summary>
        public bool CanContinueCleanup()
        {
            bool shouldContinue = true;
            if (_countDoc > DocumentSpikeLimit)
            {
                shouldContinue = ConnectivityService.IsWifiConnected;
            }

            return shouldContinue;
        }

        /// <summary>
        /// Migrates legacy documents in batches until none remain or a stop condition holds,
        /// reporting progress after each batch. Setting the status to InProgress first makes the
        /// range GetAsync return nothing. Done is set only when no legacy documents remain, so a
        /// run stopped by connectivity or a failed save leaves the status InProgress.
        /// </summary>
        public async Task ProcessLegacyRecords(Action<double> Progress)
        {
            try
            {
                await AppPreferencesService.UpdateBGMigrationStatusAsync(BGMigrationStatus.InProgress);

                // Synchronous user lookup. The processed count is kept per user id, so a restarted
                // run continues from its earlier percentage.
                var idmUser = UserProfileService?.GetUserDocUnsafe();

                var docProcessed = LocalPreferences.Get($"DocProcessed{idmUser.Id}", 0);

                int docsProcessed = docProcessed != 0 ? docProcessed : 0;


                while (true)
                {
                    //this check is added to invalidate rest calls when device goes on low network mode
                    if (!CanContinueCleanup() || !ConnectivityService.IsConnected) { break; }

                    // get all legacy glucose events
                    var glucoseEvents = Repo.GetAllDocumentsOfType<GlucoseEvent>(10);

                    // The loop ends once a fetch returns nothing.
                    if (glucoseEvents == null || glucoseEvents.Any() != true)
                    {
                        break;
                    }

                    // The batch size is taken before saving, so docsProcessed grows by the whole
                    // batch even when one group's save fails.
                    int documentFetched = glucoseEvents.Count;
                    // A batch whose readings could not be saved keeps its documents, so the loop
                    // ends instead of fetching the same batch again.
                    bool saveFailed = false;

                    // next, we work with each group of glucose events that occurred at the same time on the same device
                    // and convert them into an equivalent log, which we then save as a BGEvent
                    // we do this grouping so we are able to leverage existing code to produce an equivalent BGLog object, 
                    // which was originally built for a different use case.
                    var capturedAndAggregatedEvents = glucoseEvents.GroupBy(x => new { x.TimeStamp.Value.Year, x.TimeStamp.Value.Month });
                    // Grouping by year and month makes each group map onto a single month
                    // document.
                    foreach (var capturedAndAggregatedEvent in capturedAndAggregatedEvents)
                    {
                        // the timestamp must be the same value, so just grab the first for this set of events.
                        var timestamp = capturedAndAggregatedEvent.First().TimeStamp;
                        // for each set of events, there may be multiple sources that were used to record the events into blood.td
                        // group together events for each device.
                        var capturedAndAggregatedEventsByDevice = capturedAndAggregatedEvent.GroupBy(x => new { x.SourceDeviceDocId });
                        foreach (var capturedEventsFromDevice in capturedAndAggregatedEventsByDevice)
                        {
                            var records = capturedEventsFromDevice.ToList();
                            var sourceDocId = capturedEventsFromDevice.First().SourceDeviceDocId;
                            FhirEventDevice device = null;
                            // Events without a source id are attributed to the phone device.
                            // Others get a device that carries the legacy id and the Legacy
                            // display name.
                            if (string.IsNullOrEmpty(sourceDocId))
                            {
                                // phone
                                device = await IdmDeviceService.GetMyPhone();
                            }
                            else
                            {
                                device = new FhirEventDevice
                                {
                                    Id = sourceDocId,
                                    Display = BGDeviceDisplay.Legacy.ToString()
                                };
                            }

                            // Legacy documents are deleted only after their readings were saved,
                            // so a failed save leaves them for a later run.
                            if (await LogAsync(records, timestamp.Value, device))
                            {
                                // Deletions run concurrently, and all of them are awaited before
                                // the next device group is handled.
                                var tasks = new List<Task>();
                                foreach (var item in records)
                                {
                                    tasks.Add(Repo.DeleteAsync(item, "[BGEventDataService]"));
                                }

                                await Task.WhenAll(tasks);
                            }
                            else
                            {
                                // Remaining groups in this batch are still attempted; the loop
                                // stops only after progress is stored.
                                saveFailed = true;
                            }
                        }
                    }
                    docsProcessed += documentFetched;
                    LocalPreferences.Set($"DocProcessed{idmUser.Id}", docsProcessed);
                    // Percentage of the server count, capped at 100. For example, 250 of 1000
                    // gives 25, and 1200 of 1000 gives 100.
                    BGMigrationProgress = ((double)docsProcessed / (double)_countDoc) * 100 > 100 ? 100 : ((docsProcessed / (double)_countDoc) * 100);
                    Progress?.Invoke(BGMigrationProgress);
                    if (saveFailed) { break; }
                }

                // Migrated documents were deleted, so a later call resumes with only what is left.
                if (!DoWeHaveLegacyDocs())
                {
                    await AppPreferencesService.UpdateBGMigrationStatusAsync(BGMigrationStatus.Done);
                }
            }
            catch (Exception ex)
            {
                LogError("error while processing legacy bg records", ex);
            }

        }

        /// <summary>
        /// Runs the same batch migration as ProcessLegacyRecords. When no legacy documents remain,
        /// it also announces completion, marks the status Done and then starts the FHIR R4
        /// migration.
        /// </summary>
        public async Task ProcessLegacyRecordsAndFhirDocs(Action<double> Progress)
        {
            try
            {
                await AppPreferencesService.UpdateBGMigrationStatusAsync(BGMigrationStatus.InProgress);

                var idmUser = UserProfileService?.GetUserDocUnsafe();

                var docProcessed = LocalPreferences.Get($"DocProcessed{idmUser.Id}", 0);

                int docsProcessed = docProcessed != 0 ? docProcessed : 0;


                while (true)
                {
                    //this check is added to invalidate rest calls when device goes on low network mode
                    if (!CanContinueCleanup() || !ConnectivityService.IsConnected) { break; }

                    // get all legacy glucose events
                    var glucoseEvents = Repo.GetAllDocumentsOfType<GlucoseEvent>(10);

                    if (glucoseEvents == null || glucoseEvents.Any() != true)
                    {
                        break;
                    }

                    // As in ProcessLegacyRecords, the whole batch counts toward progress even when
                    // a save fails.
                    int documentFetched = glucoseEvents.Count;
                    // A batch whose readings could not be saved keeps its documents, so the loop
                    // ends instead of fetching the same batch again.
                    bool saveFailed = false;

                    // next, we work with each group of glucose events that occurred at the same time on the same device
                    // and convert them into an equivalent log, which we then save as a BGEvent
                    // we do this grouping so we are able to leverage existing code to produce an equivalent BGLog object, 
                    // which was originally built for a different use case.
                    var capturedAndAggregatedEvents = glucoseEvents.GroupBy(x => new { x.TimeStamp.Value.Year, x.TimeStamp.Value.Month });
                    foreach (var capturedAndAggregatedEvent in capturedAndAggregatedEvents)
                    {
                        // the timestamp must be the same value, so just grab the first for this set of events.
                        var timestamp = capturedAndAggregatedEvent.First().TimeStamp;
                        // for each set of events, there may be multiple sources that were used to record the events into blood.td
                        // group together events for each device.
                        var capturedAndAggregatedEventsByDevice = capturedAndAggregatedEvent.GroupBy(x => new { x.SourceDeviceDocId });
                        foreach (var capturedEventsFromDevice in capturedAndAggregatedEventsByDevice)
                        {
                            var records = capturedEventsFromDevice.ToList();
                            var sourceDocId = capturedEventsFromDevice.First().SourceDeviceDocId;
                            FhirEventDevice device = null;
                            if (string.IsNullOrEmpty(sourceDocId))
                            {
                                // phone
                                device = await IdmDeviceService.GetMyPhone();
                            }
                            else
                            {
                                device = new FhirEventDevice
                                {
                                    Id = sourceDocId,
                                    Display = BGDeviceDisplay.Legacy.ToString()
                                };
                            }

                            if (await LogAsync(records, timestamp.Value, device))
                            {
                                var tasks = new List<Task>();
                                foreach (var item in records)
                                {
                                    tasks.Add(Repo.DeleteAsync(item, "[BGEventDataService]"));
                                }

                                await Task.WhenAll(tasks);
                            }
                            else
                            {
                                // Other groups in the batch are still tried before the loop ends.
                                saveFailed = true;
                            }
                        }
                    }
                    docsProcessed += documentFetched;
                    LocalPreferences.Set($"DocProcessed{idmUser.Id}", docsProcessed);
                    BGMigrationProgress = ((double)docsProcessed / (double)_countDoc) * 100 > 100 ? 100 : ((docsProcessed / (double)_countDoc) * 100);
                    Progress?.Invoke(BGMigrationProgress);
                    if (saveFailed) { break; }
                }

                if (!DoWeHaveLegacyDocs())
                {
                    // The completion message goes out first, then Done is saved, then the FHIR R4
                    // migration is awaited. An exception from that migration is caught below, with
                    // the status already set to Done.
                    MessageQueue?.Send(new MigrationMessage
                    {
                        Status = MigrationStatusType.Default,
                        MigrationStatusInPercentage = 100
                    });
                    await AppPreferencesService.UpdateBGMigrationStatusAsync(BGMigrationStatus.Done);

                    //process legacy fhir records.
                    await fhirR4MigrationService.IntiateFhirR4Migration();

                }
            }
            catch (Exception ex)
            {
                LogError("error while processing legacy bg records", ex);
            }

        }

        /// <summary>
        /// Called wherever a write may have made the cached latest reading out of date, so that
        /// GetLastAsync searches again.
        /// </summary>
        private void InvalidateLatestCachedRecord()
        {
            _cachedLatestRecord = null;
        }
        #endregion
    }
}
