/*
 * Base service for third-party devices and apps; it keeps the user's ThirdPartyDeviceAppSet
 * document in the repository and feeds synced readings into personal data. Connect, Disconnect and
 * UpdateLastSync each take the lock, reload the document, find the entry whose DetailedType
 * matches the argument, change it and save, releasing the lock in a finally block. Subclasses
 * override Type, UpdateStatus and Sync, and pass fetched readings to SaveReadings. SaveReadings
 * compares them with stored daily summaries and logs blood glucose again when something is
 * missing, new or changed. Fetched summaries are cached in one field that both range helpers share
 * and that SaveReadings clears at its end.
 */
using LANBEREX.BLE.Mobile;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Models.ThirdParties;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Contentful.Core.Models;
using Microsoft.Extensions.Logging;
using Observation = Hl7.Fhir.Model.Observation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    public class DevicesAndAppsServiceBase : ServiceBase, IDisposable
    {
        IPersonalDataService _personalDataService = null;
        /// <summary>
        /// Resolved from IoCRegistry the first time the property is read and reused after that; the
        /// backing field stays null until then.
        /// </summary>
        protected IPersonalDataService PersonalDataService => _personalDataService ?? (_personalDataService = IoCRegistry.Locate<IPersonalDataService>());
        /// <summary>
        /// Reassigned by every GetDeviceAppAsync call, so Connect, Disconnect and UpdateLastSync
        /// each save the instance that their own call loaded.
        /// </summary>
        ThirdPartyDeviceAppSet _thirdPartyDeviceAppSet = null;
        protected bool IsDisposed { get; set; }
        /// <summary>
        /// Once set, both GetLastTwoWeeksData and GetLastRangeData return this list whatever their
        /// arguments. It stays in place until SaveReadings sets it back to null.
        /// </summary>
        private IList<DailyLoggingSummary> _pastRangeEntries = null;
        public virtual ThirdPartySupportedDevicesApps Type => ThirdPartySupportedDevicesApps.Default;

        public event Action<ThirdPartyDeviceAppStatusUI> OnStatusUpdate;
        protected void OnStatusUpdateEvent(ThirdPartyDeviceAppStatusUI statusUI) => OnStatusUpdate?.Invoke(statusUI);

        public DevicesAndAppsServiceBase(IErrorHandler errorHandler) : base(errorHandler) { }

        public virtual ThirdPartyDeviceAppStatusUI UpdateStatus(ThirdPartyDeviceApp deviceApp)
        {
            return new ThirdPartyDeviceAppStatusUI();
        }

        /// <summary>
        /// The document id is built from the current user's id. A missing document is logged and
        /// returned as null.
        /// </summary>
        async Task<ThirdPartyDeviceAppSet> GetDocument()
        {
            var user = await UserProfileService.GetUserDoc();
            var doc = await Repo.GetAsync<ThirdPartyDeviceAppSet>(ThirdPartyDeviceAppSet.CreateId(user.Id));
            if (doc == null)
            {
                LogError("document was missing for thirdparty device or app.", null);
            }

            return doc;
        }
        /// <summary>
        /// Entries are matched by DetailedType only, not by Id, so when several entries share a
        /// detailed type only the first is found. Returns null when the document is missing.
        /// </summary>
        async Task<ThirdPartyDeviceApp> GetDeviceAppAsync(ThirdPartyDeviceApp deviceApp)
        {
            _thirdPartyDeviceAppSet = await GetDocument();
            if (_thirdPartyDeviceAppSet == null) return null;

            return _thirdPartyDeviceAppSet.DevicesAndApps.FirstOrDefault(x => x.DetailedType == deviceApp.DetailedType);
        }

        /// <summary>
        /// When no entry matches, the argument object itself gets CreatedOn and is added to the
        /// set; otherwise only the found entry's status and UpdatedOn change. The repository's save
        /// result decides between Success and UnknownError.
        /// </summary>
        public virtual async Task<DevicePairingResult> Connect(ThirdPartyDeviceApp deviceApp)
        {
            // The release sits in finally, so it runs even when loading or saving throws.
            await Lock();
            try
            {
                var da = await GetDeviceAppAsync(deviceApp);
                if (da == null)
                {
                    da = deviceApp;
                    da.CreatedOn = DateTimeOffset.Now;
                    _thirdPartyDeviceAppSet.DevicesAndApps.Add(da);
                }
                da.Status = deviceApp.Status;
                da.UpdatedOn = DateTimeOffset.Now;

                if (await Repo.SaveAsync(_thirdPartyDeviceAppSet))
                {
                    return new DevicePairingResult(DevicePairingResult.StatusCode.Success);
                }
                return new DevicePairingResult(DevicePairingResult.StatusCode.UnknownError);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Virtual and empty here, so a service that does not override it completes at once without
        /// syncing anything.
        /// </summary>
        public virtual Task Sync(ThirdPartyDeviceApp deviceApp)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets NotConnected and saves, ignoring the save result. Throws NullReferenceException
        /// when no entry has the argument's DetailedType, and the message quotes the argument's Id.
        /// </summary>
        public virtual async Task Disconnect(ThirdPartyDeviceApp deviceApp)
        {
            await Lock();
            try
            {
                var da = await GetDeviceAppAsync(deviceApp);
                if (da == null)
                {
                    throw new NullReferenceException($"Disconnect(): Could not find ThirdPartyDeviceApp in collection with id {deviceApp.Id}.");
                }

                da.Status = ThirdPartyDeviceAppStatus.NotConnected;
                da.UpdatedOn = DateTimeOffset.Now;

                await Repo.SaveAsync(_thirdPartyDeviceAppSet);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Copies only LastSyncedOn from the argument, so the caller must set it before calling, as
        /// SaveReadings does.
        /// </summary>
        async Task UpdateLastSync(ThirdPartyDeviceApp deviceApp)
        {
            await Lock();
            try
            {
                var da = await GetDeviceAppAsync(deviceApp);
                if (da == null)
                {
                    throw new NullReferenceException($"UpdateLastSync(): Could not find ThirdPartyDeviceApp in collection with id {deviceApp.Id}.");
                }

                da.LastSyncedOn = deviceApp.LastSyncedOn;
                await Repo.SaveAsync(_thirdPartyDeviceAppSet);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Empty here, and it does not set IsDisposed; it is virtual so subclasses can override it.
        /// </summary>
        public virtual void Dispose()
        {
        }


        /// <summary>
        /// Located again on every access rather than cached.
        /// </summary>
        private IMessageQueue _messageQueue => IoCRegistry.Locate<IMessageQueue>();
        /// <summary>
        /// Covers 14 calendar days, today plus the 13 before it. If now is 15:00 on day 14 of a
        /// month, start is day 1 at 00:00:00 and end is day 14 at 23:59:59.
        /// </summary>
        private (DateTime, DateTime) GetStartEndLastTwoWeeks()
        {
            var today = DateTime.Now;
            // calculate 2 weeks timeframe as day zero is from the current time and that contains '1 day in hand + one day less than testready'
            var start = today.AddDays(-13);
            start = new DateTime(start.Year, start.Month, start.Day);
            var end = new DateTime(today.Year, today.Month, today.Day, 23, 59, 59);
            return (start, end);
        }

        private async Task<IList<DailyLoggingSummary>> GetLastTwoWeeksData(FhirEventDevice source, UnitOfMeasure uom)
        {
            if (_pastRangeEntries != null)
            {
                return _pastRangeEntries;
            }
            var (start, end) = GetStartEndLastTwoWeeks();
            _pastRangeEntries = await PersonalDataService.GetFullSummaryRange(start, end, uom, source: source);
            return _pastRangeEntries;
        }

        /// <summary>
        /// The cache check comes first. If the list was already filled for another range, such as
        /// the two-week window, that list is returned and start and end are ignored.
        /// </summary>
        private async Task<IList<DailyLoggingSummary>> GetLastRangeData(FhirEventDevice source, UnitOfMeasure uom, DateTime start, DateTime end)
        {
            if (_pastRangeEntries != null)
            {
                return _pastRangeEntries;
            }
            _pastRangeEntries = await PersonalDataService.GetFullSummaryRange(start, end, uom, source: source);
            return _pastRangeEntries;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated TimeStamp, so each batch needs
        /// distinct timestamps. DateTimeOffset keys compare as UTC instants, so the same moment
        /// written with two offsets also counts as a repeat.
        /// </summary>
        private Dictionary<DateTimeOffset, ThirdPartyDataModel> GetIncomingBGDict(List<ThirdPartyDataModel> incomingReadings)
        {
            var incomingReadingsDict = new Dictionary<DateTimeOffset, ThirdPartyDataModel>();
            foreach (var data in incomingReadings)
            {
                incomingReadingsDict.Add(data.TimeStamp, data);
            }
            return incomingReadingsDict;
        }

        /// <summary>
        /// Groups readings by the calendar date of each timestamp in its own offset. For example,
        /// readings at 08:00, 12:00 and 20:00 on one day end up under one key holding a list of
        /// three.
        /// </summary>
        private Dictionary<DateTime, List<ThirdPartyDataModel>> GetStepDict(List<ThirdPartyDataModel> readings)
        {
            var newReadings = new Dictionary<DateTime, List<ThirdPartyDataModel>>();
            foreach (var reading in readings)
            {
                var timestamp = reading.TimeStamp.Date;
                if (newReadings.ContainsKey(timestamp))
                {
                    newReadings[timestamp].Add(reading);
                }
                else
                {
                    newReadings.Add(timestamp, new List<ThirdPartyDataModel>() { reading });
                }
            }
            return newReadings;
        }

        /// <summary>
        /// Deletes nothing itself. It returns true when a stored reading inside the batch's
        /// min..max span has no incoming reading at the same timestamp, which makes SaveReadings
        /// log the batch again. Min and Max throw InvalidOperationException on an empty batch.
        /// </summary>
        private async Task<bool> DeleteBGEntries(List<ThirdPartyDataModel> incomingReadings, FhirEventDevice source)
        {
            var somethingDeleted = false;
            var minDate = incomingReadings.Select((tdm) => tdm.TimeStamp).Min().DateTime;
            var maxDate = incomingReadings.Select((tdm) => tdm.TimeStamp).Max().DateTime;
            var entries = await GetLastRangeData(source, UnitOfMeasure.MilligramsPerDeciliter, minDate, maxDate);
            if (entries == null)
            {
                return somethingDeleted;
            }
            var incomingReadingsDict = GetIncomingBGDict(incomingReadings);
            foreach (var entry in entries)
            {
                foreach (var log in entry.BloodGlucoseLoggingEntries)
                {
                    // Example: stored 08:00, 09:00 and 10:00, incoming 08:00 and 10:00. The 09:00
                    // entry lies in the span but has no key, so the result is true.
                    if (log.DateTime >= minDate && log.DateTime <= maxDate && !incomingReadingsDict.ContainsKey(log.DateTime))
                    {
                        somethingDeleted = true;
                    }
                }
            }
            return somethingDeleted;
        }

        /// <summary>
        /// Gathers into a REMOVE message for steps the timestamps of stored step entries whose
        /// DateTime is not a key of the per-day grouping.
        /// </summary>
        private async Task<bool> DeleteStepsEntries(List<ThirdPartyDataModel> incomingReadings, FhirEventDevice source)
        {
            var somethingDeleted = false;
            var entries = await GetLastTwoWeeksData(source, UnitOfMeasure.Count);
            if (entries == null)
            {
                return somethingDeleted;
            }
            var incomingReadingsDict = GetStepDict(incomingReadings);
            var sendData = new LogDataChangedMessage();
            sendData.ActionType = ActionType.REMOVE;
            sendData.DataTypes.Add(LogDataType.STEPS);
            foreach (var entry in entries)
            {
                var stepEntries = entry.StepCountEntries;
                if (stepEntries == null)
                    continue;
                foreach (var log in stepEntries)
                {
                    if (!incomingReadingsDict.ContainsKey(log.DateTime.DateTime))
                    {
                        sendData.Timestamps.Add(log.DateTime);
                    }
                }
            }
            // add broadcast that values were deleted
            if (somethingDeleted)
            {
                _messageQueue.Send(sendData);
            }

            return somethingDeleted;
        }

        /// <summary>
        /// Returns true when the batch has more distinct timestamps than stored readings in its
        /// min..max span, or when a stored reading's value differs at the same timestamp. Example: 5
        /// incoming against 4 stored means new data.
        /// </summary>
        private async Task<bool> IsNewOrUpdatedBGData(List<ThirdPartyDataModel> incomingReadings, FhirEventDevice source)
        {
            var somethingNewORUpdate = false;
            // The span comes from the incoming readings themselves, not from a fixed window, and
            // Min and Max throw on an empty batch.
            var startTime = incomingReadings.Select((tdm) => tdm.TimeStamp).Min().DateTime;
            var endTime = incomingReadings.Select((tdm) => tdm.TimeStamp).Max().DateTime;
            var entries = await GetLastRangeData(source, UnitOfMeasure.MilligramsPerDeciliter, startTime, endTime);
            if (entries == null)
            {
                return somethingNewORUpdate;
            }
            var incomingReadingsDict = GetIncomingBGDict(incomingReadings);
            var savedReadings = new List<BloodGlucoseLogEntry>();
            foreach (var entry in entries)
            {
                var bgEntries = entry.BloodGlucoseLoggingEntries;
                if(bgEntries == null)
                    continue;
                // Stored readings outside the span are skipped, so the count comparison below
                // covers the same span as the batch.
                foreach (var log in bgEntries.Where((bg) => bg.DateTime >= startTime && bg.DateTime <= endTime))
                {
                    savedReadings.Add(log);
                }
            }
            // compare and figure out if data is new or updated
            if (incomingReadings.Select((reading) => reading.TimeStamp).Distinct().Where((timestamp) => timestamp >= startTime && timestamp <= endTime).Count() > savedReadings.Count())
            {
                somethingNewORUpdate = true;
                return somethingNewORUpdate;
            }

            // Only stored readings whose timestamp also appears in the batch are compared. Stored
            // readings absent from the batch are handled by DeleteBGEntries.
            foreach (var reading in savedReadings)
            {
                if (incomingReadingsDict.ContainsKey(reading.DateTime))
                {
                    if (incomingReadingsDict[reading.DateTime].Reading != reading.Quantity)
                    {
                        somethingNewORUpdate = true;
                        return somethingNewORUpdate;
                    }
                }
            }

            return somethingNewORUpdate;
        }

        /// <summary>
        /// First compares the number of incoming days inside the two-week window with the number of
        /// stored step entries. Then it checks each stored entry whose timestamp equals a day key
        /// against the sum of that day's incoming values.
        /// </summary>
        private async Task<bool> IsNewOrUpdatedStepsData(List<ThirdPartyDataModel> incomingReadings, FhirEventDevice source)
        {
            var somethingNewORUpdate = false;
            var entries = await GetLastTwoWeeksData(source, UnitOfMeasure.Count);
            if (entries == null)
            {
                return somethingNewORUpdate;
            }
            var incomingReadingsDict = GetStepDict(incomingReadings);
            var savedReadings = new List<StepCountEntry>();
            foreach (var entry in entries)
            {
                var stepEntries = entry.StepCountEntries;
                if(stepEntries == null)
                    continue;
                foreach (var log in stepEntries)
                {
                    savedReadings.Add(log);
                }
            }
            // compare and figure out if data is new or updated
            var (start, end) = GetStartEndLastTwoWeeks();
            if (incomingReadingsDict.Select((reading) => reading.Key).Where((timestamp) => timestamp >= start && timestamp <= end).Count() > savedReadings.Count())
            {
                somethingNewORUpdate = true;
                return somethingNewORUpdate;
            }

            foreach (var reading in savedReadings)
            {
                if (incomingReadingsDict.ContainsKey(reading.DateTime.DateTime))
                {
                    // The cast truncates the summed value. For example, incoming 1200.4 and 800.3
                    // on one day give 2000, which differs from a stored StepCount of 1800 and so
                    // returns true.
                    if ((int)(incomingReadingsDict[reading.DateTime.DateTime].Sum((x) => x.Reading.Value)) != reading.StepCount)
                    {
                        somethingNewORUpdate = true;
                        return somethingNewORUpdate;
                    }
                }
            }

            return somethingNewORUpdate;
        }

        /// <summary>
        /// Does nothing for a null or empty list. Otherwise it overwrites the display of the passed
        /// source and logs each reading in turn through the backing field. One ADD message with all
        /// timestamps is sent only after every reading has been logged.
        /// </summary>
        private async Task SaveBGAsync(List<ThirdPartyDataModel> readings, FhirEventDevice source)
        {
            if (readings != null && readings.Any())
            {
                source.Display = BGDeviceDisplay.MMOL.ToString();
                var msg = new LogDataChangedMessage();
                msg.ActionType = ActionType.ADD;
                msg.DataTypes.Add(LogDataType.BLOOD_GLUCOSE);
                foreach (var bg in readings)
                {
                    await _personalDataService.LogBloodGlucoseLevel(bg.Reading, bg.TimeStamp, source: source);
                    msg.Timestamps.Add(bg.TimeStamp);
                }
                _messageQueue.Send(msg);
            }
        }

        /// <summary>
        /// Only the BG type is handled. For other types nothing is saved and false is returned, but
        /// the last-sync time is still updated.
        /// </summary>
        protected async Task<bool> SaveReadings(ThirdPartyDataType dataType, ThirdPartyDeviceApp deviceApp, List<ThirdPartyDataModel> readings, FhirEventDevice source = null)
        {
            var isDataSetUpdated = false;
            switch (dataType)
            {
                case ThirdPartyDataType.BG:
                    // check if any BG readings were deleted
                    isDataSetUpdated = await DeleteBGEntries(readings, source);
                    if (isDataSetUpdated)
                    {
                        await SaveBGAsync(readings, source);
                        break;
                    }
                    // check if any new BG reading exist or update existing value
                    isDataSetUpdated = await IsNewOrUpdatedBGData(readings, source);
                    if (isDataSetUpdated)
                    {
                        // update needed
                        await SaveBGAsync(readings, source);
                    }
                    break;
            }

            // Stamped on every call, even when nothing was saved.
            deviceApp.LastSyncedOn = DateTimeOffset.Now;
            await UpdateLastSync(deviceApp);
            // Cleared so the next batch fetches fresh summaries instead of reusing this batch's
            // cached list.
            _pastRangeEntries = null;
            return isDataSetUpdated;
        }
    }
}
