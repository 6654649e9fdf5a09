/*
 * Shared base for services that sync health-platform readings into stored events. It is generic
 * over the stored event type and the per-timestamp reading type, and subclasses supply the
 * deletion and change test. It provides a fixed two-week window and two helpers that key platform
 * readings by timestamp. IsAnythingChanged uses these: it deletes stored events that have no
 * reading at the same time and reports whether anything differs.
 */
using LANBEREX.Docstore;
using LANBEREX.Docstore.Models;
using static LANBEREX.Docstore.Models.FhirEventObservation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.Common.Mobile;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties.Common
{
    public abstract class ThirdPartyBase<TEvent, TReading> : ServiceBase where TEvent : DocBaseModel, IEvent, new()
    {
        protected abstract Task<bool> DeleteEvent(string docId);
        protected abstract Task<bool> DeleteEvent(string docId, DateTimeOffset dateTime);
        protected abstract bool IsReadingChanged(TEvent eventDoc, TReading reading);

        public ThirdPartyBase() : base()
        {
        }

        /// <summary>
        /// This returns local DateTime values with no offset. For example, at 15 Mar 10:00 the
        /// window is 2 Mar 00:00:00 to 15 Mar 23:59:59.
        /// </summary>
        public (DateTime start, DateTime end) GetStartEndLastTwoWeeks()
        {
            DateTime now = DateTime.Now;
            DateTime start = now.AddDays(-13); // end time - 13 days
            start = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
            DateTime end = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);

            return (start, end);
        }

        /// <summary>
        /// Null or empty input gives an empty dictionary, and null items are skipped. Each reading
        /// becomes a count entry whose start and end are both the reading time. Readings at the
        /// exact same instant share one key; for example, two readings at 08:00 give one key with
        /// two entries.
        /// </summary>
        public static Dictionary<DateTimeOffset, List<EventTimeseriesLogEntry<int>>> GetTimeSeriesDict(List<HealthPlatformDataModel> readings)
        {
            var dict = new Dictionary<DateTimeOffset, List<EventTimeseriesLogEntry<int>>>();

            if (readings == null)
            {
                return dict;
            }

            if(!readings.Any())
            {
                return dict;
            }

            var entries = new List<EventTimeseriesLogEntry<int>>();

            foreach(var reading in readings)
            {
                if(reading == null)
                {
                    continue;
                }

                var entry = new EventTimeseriesLogEntry<int>()
                {
                    Value = (int)reading.Reading.ConvertTo(UnitOfMeasure.Count).Value,
                    TimeEnd = reading.TimeStamp,
                    TimeStart = reading.TimeStamp,
                };

                entries.Add(entry);
            }

            foreach(var entry in entries)
            {
                var timestamp = entry.TimeStart;

                if(dict.ContainsKey(timestamp))
                {
                    dict[timestamp].Add(entry);
                }
                else
                {
                    dict.Add(timestamp, new List<EventTimeseriesLogEntry<int>>() { entry });
                }
            }

            return dict;
        }

        /// <summary>
        /// Only the first reading for each timestamp is kept; later duplicates are dropped. The
        /// list itself must not be null.
        /// </summary>
        public static Dictionary<DateTimeOffset, HealthPlatformDataModel> GetTimeSortedDict(List<HealthPlatformDataModel> readings)
        {
            var dict = new Dictionary<DateTimeOffset, HealthPlatformDataModel>();

            foreach(var reading in readings)
            {
                if(!dict.ContainsKey(reading.TimeStamp))
                {
                    dict.Add(reading.TimeStamp, reading);
                }
            }

            return dict;
        }

        /// <summary>
        /// The loop does not stop at the first change, so every stored event without a matching
        /// reading is deleted during this call.
        /// </summary>
        protected async Task<bool> IsAnythingChanged(Dictionary<DateTimeOffset, TReading> dict, IList<TEvent> past2WeeksEntries, HealthPlatformDevice source)
        {
            bool result = false;
            var eventList = new List<TEvent>();

            if (past2WeeksEntries != null)
            {
                foreach (var eventDoc in past2WeeksEntries)
                {
                    eventList.Add(eventDoc);

                    // The lookup uses the event's timestamp with its offset kept, so a stored
                    // event matches a reading when their times are equal as instants.
                    var timeStamp = eventDoc.TimeStamp.Value;

                    if (!dict.ContainsKey(timeStamp))
                    {
                        // The delete result is not checked; any unmatched stored event counts as a
                        // change.
                        await DeleteEvent(eventDoc.Id, timeStamp);

                        result = true;
                    }
                    else
                    {
                        var item = dict[timeStamp];

                        if (IsReadingChanged(eventDoc, item))
                        {
                            result = true;
                        }
                    }
                }
            }

            // When nothing else differs, a change is still reported if the window holds more
            // reading timestamps than there are stored events. For example, 5 readings against 4
            // stored events returns true. The DateTime bounds are compared to the DateTimeOffset
            // keys through the local offset.
            if (!result)
            {
                var (start, end) = GetStartEndLastTwoWeeks();

                if (dict.Select(reading => reading.Key)
                    .Count(timestamp =>  timestamp >= start && timestamp <= end) > eventList.Count)
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
