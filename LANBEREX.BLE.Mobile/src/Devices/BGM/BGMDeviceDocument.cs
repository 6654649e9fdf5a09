using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SmartIDM.EventCapture;

namespace LANBEREX.BLE.Mobile.Devices.BGM
{
    /// <summary>
    /// All of the data in the BGM device
    /// </summary>
    public class BGMDeviceDocument
    {
        /// <summary>
        /// Default constructor for use by serializer
        /// </summary>
        public BGMDeviceDocument() { }

        /// <summary>
        /// The deviceID argument is not stored.
        /// </summary>
        public BGMDeviceDocument(String deviceID)
        {
        }

        /// <summary>
        ///  The maximum sequence number in the device
        /// </summary>
        [JsonProperty(PropertyName = "bgm.maxseqnum")]
        public UInt16 LastSequenceNumber { get; protected set; } = 0;

        /// <summary>
        /// Store the pairing date
        /// </summary>
        [JsonProperty(PropertyName = "bgm.pairdate")]
        public DateTimeOffset PairingDate { get; set; }

        [JsonProperty(PropertyName = "bgm.lastconnectdate")]
        public DateTimeOffset LastConnectDate { get; set; }

        [JsonProperty(PropertyName = "bgm.devicetype")]
        public string MeterType { get; set; }

        // Synchronizing data
        [JsonIgnore]
        public Object locker = new Object();

        // use to store unprocessed measurements.  measurements are processed into this list after complete
        [JsonProperty(PropertyName = "bgm.measurements")]
        private SortedSet<BGMeasurement> _measurements = new SortedSet<BGMeasurement>(
            new FuncComparer<BGMeasurement>((a, b) => {
                return a.SequenceNumber.CompareTo(b.SequenceNumber);
            }));

        /// <summary>
        /// Working buffers for the current sync, keyed by sequence number. They are not serialized
        /// and are emptied by CleanUp.
        /// </summary>
        [JsonIgnore]
        private Dictionary<int, BGMeasurement> _recentMeasurements = new Dictionary<int, BGMeasurement>();
        [JsonIgnore]
        private Dictionary<int, BGMeasurementContext> _recentContexts = new Dictionary<int, BGMeasurementContext>();

        #region Data Handling Methods

        /// <summary>
        /// The record goes into both the persisted set and the sync buffer. For a duplicate
        /// sequence number, the first copy in each collection is the one kept.
        /// </summary>
        public void AddEvent(BGMeasurement e)
        {
            lock (locker)
            {
                _measurements.Add(e);
                if (!_recentMeasurements.ContainsKey(e.SequenceNumber))
                {
                    _recentMeasurements.Add(e.SequenceNumber, e);
                }
            }
        }

        /// <summary>
        /// Contexts are held separately until finalization, because the context notification for a
        /// record can arrive on its own. The first context per sequence number wins.
        /// </summary>
        public void AddEventContext(BGMeasurementContext context)
        {
            lock (locker)
            {
                if (!_recentContexts.ContainsKey(context.SequenceNumber))
                {
                    _recentContexts.Add(context.SequenceNumber, context);
                }
            }
        }

        /// <summary>
        /// Pairs each buffered measurement with the context that has the same sequence number. The
        /// returned collection is a live view of the buffer, so CleanUp empties it afterwards.
        /// </summary>
        public IEnumerable<BGMeasurement> FinalizeMeasurementGeneration()
        {
            lock (locker)
            {
                foreach (var record in _recentMeasurements.Values)
                {
                    BGMeasurementContext context = null;
                    _recentContexts.TryGetValue(record.SequenceNumber, out context);

                    if (context != null)
                        record.Context = context;
                }

                var returnSet = _recentMeasurements.Values;
                // MaxSequenceNumber throws if no measurement has ever been stored, because
                // SortedSet.Max is then the default null, so it is only called on a non-empty set.
                if (_measurements.Count > 0)
                    LastSequenceNumber = MaxSequenceNumber();
                return returnSet;
            }
        }

        public ushort MaxSequenceNumber()
        {
            return _measurements.Max.SequenceNumber;
        }

        /// <returns>the number of events within</returns>
        public int EventCount()
        {
            if (_measurements == null)
            {
                return 0;
            }

            return _measurements.Count;
        }

        /// <summary>
        /// Only the per-sync buffers are cleared; the persisted measurement set keeps growing.
        /// </summary>
        internal void CleanUp()
        {
            _recentContexts.Clear();
            _recentMeasurements.Clear();
        }

        #endregion

    }
}
