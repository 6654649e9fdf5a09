/*
 * Keeps one insulin delivery device's record: identity and device information, pairing, connection
 * and fill details, the latest status copied in from device reports, and a history of bolus doses,
 * all mapped to JSON names by Newtonsoft attributes. Each dose is held twice: in a set ordered by
 * event start time, which is serialized as "historydata", and in a dictionary keyed by bolus id,
 * which is not serialized. Dose and history methods add and update under the shared lock.
 * InitResyncData zeroes the resync status fields, and the four Add...ResyncData methods then
 * refill them from the latest reports.
 */
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.DeviceInformationService;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Internal;
using static LANBEREX.BLE.Mobile.Logging.Errors;
using Newtonsoft.Json;
using System;

using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices
{
    [Serializable]
    public class IDDDeviceDocument
    {
        [JsonProperty(PropertyName = "osid")]
        public string OsIdentifier { get; set; }

        [JsonProperty(PropertyName = "isactivedevice")]
        public bool IsActiveDevice { get; set; }

        [JsonProperty(PropertyName = "expirationdate")]
        public DateTimeOffset ExpirationDate { get; set; }

        [JsonProperty(PropertyName = "isfilled")]
        public bool IsFilled { get; set; }

        [JsonProperty(PropertyName = "fillattemptcount")]
        public int FillAttemptCount { get; set; }

        private double _unitsRemainingInReservoir;

        /// <summary>
        /// Serialized as "unitsinreservoir"; Newtonsoft calls this setter during deserialization
        /// too, so a stored zero is logged again on load.
        /// </summary>
        [JsonProperty(PropertyName = "unitsinreservoir")]
        public double UnitsRemainingInReservoir
        {
            get
            {
                return _unitsRemainingInReservoir;
            }
            set
            {
                _unitsRemainingInReservoir = value;
                // The value is stored before the check, so zero or negative amounts are kept, not
                // rejected; the critical log carries the current stack trace so the caller that
                // set it can be traced.
                if (value <= 0)
                {
                    BleLogger.Critical("BLE UnitsRemainingInReservoir set to 0." + Environment.NewLine + Environment.StackTrace, new ArgumentOutOfRangeException());
                }
            }
        }

        [JsonProperty(PropertyName = "systemId")]
        public string SystemId { get; set; }

        // Current IDD service device information characteristic mapping
        [JsonProperty(PropertyName = "manufacturerName")]
        public string ManufacturerName { get; set; }

        [JsonProperty(PropertyName = "modelNumber")]
        public string ModelNumber { get; set; }

        [JsonProperty(PropertyName = "serialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty(PropertyName = "firmwareVersion")]
        public string FirmwareVersion { get; set; }  // FW - Software version

        [JsonProperty(PropertyName = "hardwareVersion")]
        public string HardwareVersion { get; set; }  // HW - Component versions

        [JsonProperty(PropertyName = "annunciationInstanceId")]
        public int AnnunciationInstanceId { get; set; }   // Reserved for Bolus ID handling

        [JsonProperty(PropertyName = "annunciationInstances")]
        public List<IddAnnunciationReport> AnnunciationInstances { get; set; }    // Collection of all current annunciations

        [JsonProperty(PropertyName = "pairdate")]
        public DateTimeOffset PairingDate { get; set; }

        //Adding deactive to device doc
        [JsonIgnore]
        public static string DeactiveDeviceTag = "DeactivatedDate";

        //Adding deactive TimeStamp to device doc
        [JsonProperty(PropertyName = "deactivatedTimeStamp")]
        public DateTimeOffset DeactivatedTimeStamp { get; set; }

        [JsonProperty(PropertyName = "lastConnectDate")]
        public DateTimeOffset LastConnectDate { get; set; }

        [JsonProperty(PropertyName = "devicetype")]
        public string MeterType { get; set; }

        [JsonProperty(PropertyName = "currentBolusId")]
        public int CurrentBolusId { get; set; }

        [JsonProperty(PropertyName = "activitylog")]
        public List<IDDOperationLog> ActivityLog { get; set; }

        [JsonProperty(PropertyName = "bolusrequest")]
        public float? BolusRequest { get; set; }


        /// <summary>
        /// use to save the latest status from IDDStatusUpdate
        /// </summary>

        [JsonProperty(PropertyName = "therapyState")]
        public int TherapyState { get; protected set; }

        /// <summary>
        /// Like TherapyState, this has a protected setter: outside code fills it only through the
        /// resync methods below, while Newtonsoft can still set it on load because the property
        /// carries JsonProperty.
        /// </summary>
        [JsonProperty(PropertyName = "operationalState")]
        public int OperationalState { get; protected set; }

        [JsonProperty(PropertyName = "reservoirRemaining")]
        public int ReservoirRemaining { get; protected set; }

        /// <summary>
        /// use to save the latest active bolusId record from IDDActiveBolusIds
        /// </summary>

        [JsonProperty(PropertyName = "numOfActiveBolusIds")]
        public int NumOfActiveBolusIds { get; protected set; }

        [JsonProperty(PropertyName = "activeBolusId")]
        public int ActiveBolusId { get; protected set; }

        /// <summary>
        /// use to save the lastest active basal rate info from IDDActiveBasalRateDelivery
        /// </summary>
        [JsonProperty(PropertyName = "currentBasalAmount")]
        public int CurrentBasalAmount { get; set; }

        [JsonProperty(PropertyName = "tbrValueType")]
        public int TbrValueType { get; protected set; }

        [JsonProperty(PropertyName = "tbrAdjustmentValue")]
        public int TbrAdjustmentValue { get; protected set; }

        [JsonProperty(PropertyName = "tbrDurationProgrammed")]
        public int TbrDurationProgrammed { get; protected set; }

        [JsonProperty(PropertyName = "tbrDurationRemaining")]
        public int TbrDurationRemaining { get; protected set; }

        /// <summary>
        /// use to save the latest active bolus delivery info from IDDActiveBasalBolusDelivery
        /// </summary>
        [JsonProperty(PropertyName = "bolusAmount")]
        public int BolusAmount { get; protected set; }

        [JsonProperty(PropertyName = "bolusDuration")]
        public int BolusDuration { get; protected set; }

        [JsonProperty(PropertyName = "syncVersion")]
        public uint SyncVersion { get; set; }  //means the data version number

        /// <summary>
        /// Resets all twelve resync fields to zero. Together the four Add...ResyncData methods set
        /// every one of these fields again: three from the status update, two from bolus ids, five
        /// from basal delivery and two from bolus delivery. A field stays zero only if its report
        /// is never applied. None of these methods take the lock.
        /// </summary>
        public void InitResyncData()
        {
            TherapyState = 0;
            OperationalState = 0;
            ReservoirRemaining = 0;
            ActiveBolusId = 0;
            NumOfActiveBolusIds = 0;
            CurrentBasalAmount = 0;
            TbrValueType = 0;
            TbrAdjustmentValue = 0;
            TbrDurationProgrammed = 0;
            TbrDurationRemaining = 0;
            BolusAmount = 0;
            BolusDuration = 0;
        }

        public void AddStatusUpdateResyncData(IddStatusUpdate statusUpdate)
        {
            // The byte casts keep only the low eight bits, so TherapyState and OperationalState
            // always hold values from 0 to 255; ReservoirRemaining is copied without a cast.
            TherapyState = (byte)statusUpdate.TherapyState;
            OperationalState = (byte)statusUpdate.OperationalState;
            ReservoirRemaining = statusUpdate.ReserviorRemaining;
        }

        public void AddBolusIdResyncData(IddActiveBolusIds activeBolusId)
        {
            ActiveBolusId = activeBolusId.BolusId;
            NumOfActiveBolusIds = activeBolusId.NumberOfActive;
        }

        public void AddBasaldResyncData(IddActiveBasalRateDelivery activeBasalRateDelivery)
        {
            // The configured basal value lands in CurrentBasalAmount, which has a public setter,
            // unlike the four TBR fields beside it.
            CurrentBasalAmount = activeBasalRateDelivery.CurrentConfigValue;
            TbrValueType = activeBasalRateDelivery.TbrValueType;
            TbrAdjustmentValue = activeBasalRateDelivery.TbrAdjustmentValue;
            TbrDurationProgrammed = activeBasalRateDelivery.TbrDurationProgrammed;
            TbrDurationRemaining = activeBasalRateDelivery.TbrDurationRemaining;
        }

        public void AddBolusDeliveryResyncData(IddActiveBolusDelivery activeBolusDelivery)
        {
            // Only the fast bolus amount is kept as BolusAmount; any other amounts in the report
            // are not stored.
            BolusAmount = activeBolusDelivery.FastBolusAmount;
            BolusDuration = activeBolusDelivery.BolusDuration;
        }


        #region Fields & Constructors

        /// <summary>
        /// Public, so callers can hold it across several calls on this document; the dose and
        /// history methods lock on it, but the device-info and resync methods do not.
        /// </summary>
        [JsonIgnore]
        public object locker = new object();

        /// <summary>
        /// Private but serialized because of JsonProperty. The comparer looks only at
        /// EventStartTime, so a dose whose start time equals one already in the set counts as a
        /// duplicate and is not added.
        /// </summary>
        [JsonProperty(PropertyName = "historydata")]
        private SortedSet<IDDBolusDose> _doses = new SortedSet<IDDBolusDose>(new SmartIDM.EventCapture.FuncComparer<IDDBolusDose>((a, b) => a.EventStartTime.CompareTo(b.EventStartTime)));

        /// <summary>
        /// Not serialized, so after loading a saved document this dictionary is empty and lookups
        /// must fall back to the sorted set.
        /// </summary>
        [JsonIgnore]
        private Dictionary<string, IDDBolusDose> _recentDoses = new Dictionary<string, IDDBolusDose>();

        [JsonIgnore]
        private Dictionary<int, IDDDoseContext> _recentContexts = new Dictionary<int, IDDDoseContext>();

        public IDDDeviceDocument()
        {
        }

        public IDDDeviceDocument(string deviceID)
        {

        }

        #endregion

        #region Bolus Data History


        public void AddDoseEvent(IDDBolusDose bolusDose)
        {
            // Both collections change under one lock so they stay in step. The update and lookup
            // methods below take this lock as well.
            lock (locker)
            {
                _doses.Add(bolusDose);
                // Dictionary.Add throws ArgumentException when the bolus id is already a key and
                // ArgumentNullException when it is null. The set Add on the line above has already
                // run by then.
                _recentDoses.Add(bolusDose.BolusId, bolusDose);
            }
        }
        public void AddHistoryData(IDDOperationLog log)

        {
            lock (locker)
            {
                // A deserialized document may have no activity log, so the list is created on
                // first use.
                if (ActivityLog == null)
                {
                    ActivityLog = new List<IDDOperationLog>();
                }
                ActivityLog.Add(log);
            }
        }

        public bool UpdateBolusEndTime(string id, DateTime endTime)
        {
            lock (locker)
            {
                var updated = false;

                try
                {
                    // If no dose matches, found is null and the conditional call skips the update
                    // without throwing, so this block logs nothing for a missing id.
                    var found = _doses?.Where(x => x.BolusId == id)?.FirstOrDefault();
                    found?.UpdateEndTime(endTime);
                }
                catch (NullReferenceException exNoDosesFound)
                {
                    BleLogger.Warn("Could not find dose with id " + id + " to update end time", exNoDosesFound);
                }
                catch (Exception ex)
                {
                    BleLogger.Error(Services.FindAndSaveBolusDoseEndTimeFromAllFailure, new Dictionary<string, string>()
                    {
                        { "{id}", id }
                    }, ex);
                }

                try
                {
                    // A missing id makes the indexer throw KeyNotFoundException, which the general
                    // handler logs as an error. In that case updated stays false even if the
                    // sorted set copy was changed above.
                    var dose = _recentDoses[id];
                    dose.UpdateEndTime(endTime);
                    _recentDoses[id] = dose;
                    // The result reports only the recent-dose update; the set update above does
                    // not affect it.
                    updated = true;
                }
                catch (NullReferenceException exNoDosesFound)
                {
                    BleLogger.Warn("No recent doses to query, could not update bolus with id " + id, exNoDosesFound);
                }
                catch (Exception ex)
                {
                    BleLogger.Error(Services.FindAndSaveBolusDoseEndTimeFromRecentFailure, new Dictionary<string, string>()
                    {
                        { "{id}", id }
                    }, ex);
                }

                return updated;
            }

        }

        public bool UpdateDoseStatus(string id, IDDBolusDoseStatus.CompleteStatus completeStatus, double amountDelivered = 0, Exception exception = null, string errorMessage = null, int errorCode = 0)
        {
            lock (locker)
            {
                var updated = false;
                try
                {
                    // Unlike UpdateBolusEndTime, this calls UpdateStatus without a null check. A
                    // missing id therefore raises NullReferenceException, which is logged as a
                    // warning and leaves updated false. A found dose sets updated to whatever its
                    // UpdateStatus returns.
                    var found = _doses?.Where(x => x.BolusId == id)?.FirstOrDefault().UpdateStatus(completeStatus, amountDelivered, exception, errorMessage, errorCode);
                    updated = found.Value;
                }
                catch (NullReferenceException exNoDosesFound)
                {
                    BleLogger.Warn("Could not find dose with id " + id + " to update dose status", exNoDosesFound);
                }
                catch(Exception ex)
                {
                    BleLogger.Error(Services.FindAndSaveBolusDoseStatusFromAllFailure, new Dictionary<string, string>() { { "{id}", id } }, ex);
                }

                try
                {
                    var dose = _recentDoses[id];
                    dose.UpdateStatus(completeStatus, amountDelivered, exception, errorMessage, errorCode);
                    _recentDoses[id] = dose;
                    // A successful dictionary update sets true whatever the set update returned.
                    // Example: the set dose's UpdateStatus returns false and the id is in the
                    // dictionary, so the method still returns true. The dictionary dose's own
                    // UpdateStatus result is ignored.
                    updated = true;
                }
                catch (NullReferenceException exNoDosesFound)
                {
                    BleLogger.Warn("No recent doses to query, could not update bolus with id " + id, exNoDosesFound);
                }
                catch (Exception ex)
                {
                    BleLogger.Error(Services.FindAndSaveBolusDoseStatusFromRecentFailure, new Dictionary<string, string>()
                    {
                        { "{id}", id }
                    }, ex);
                }

                return updated;
            }
        }

        #endregion

        #region Methods

        public IEnumerable<IDDBolusDose> GetRecentDoses()
        {
            lock (locker)
            {
                // The list returned is a new copy, so callers can enumerate it after the lock is
                // released.
                var ret = new List<IDDBolusDose>();
                if (_recentDoses == null)
                {
                    // Null is returned only when the dictionary itself is null. An empty
                    // dictionary gives an empty list, and a failure while copying also returns the
                    // empty list made above.
                    return null;
                }
                try
                {
                    ret = _recentDoses?.Values?.ToList();
                }
                catch (Exception ex)
                {
                    BleLogger.Warn("Unable to list recent dose values", ex);
                }
                return ret;
            }
        }

        public IDDBolusDose GetBolusById(string id)
        {
            lock (locker)
            {
                if (_recentDoses == null)
                {
                    return null;
                }
                try
                {
                    // A missing key throws KeyNotFoundException, and a null id throws
                    // ArgumentNullException. Both are logged as warnings, and the lookup falls
                    // through to the sorted set.
                    return _recentDoses[id];
                }
                catch (Exception ex)
                {
                    BleLogger.Warn("Could not find recent bolus with " + id, ex);
                }
                try
                {
                    // A linear search of the full history; this is the only path that finds doses
                    // after the document has been reloaded, since the dictionary is then empty.
                    // Returns null if no dose has the id.
                    return _doses.Where(x => x.BolusId == id).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    BleLogger.Warn("Could not find recent bolus with " + id, ex);
                }
                return null;
            }

        }
        public DeviceInformation GetDeviceInfo()
        {
            // Builds a new DeviceInformation from the six stored fields, so later changes to the
            // returned object do not change this document.
            return new DeviceInformation()
            {
                SystemId = this.SystemId,
                ManufacturerName = this.ManufacturerName,
                ModelNumber = this.ModelNumber,
                SerialNumber = this.SerialNumber,
                FirmwareVersion = this.FirmwareVersion,
                HardwareVersion = this.HardwareVersion
            };
        }

        /// <summary>
        /// Overwrites all six fields, including with nulls from info; a null info throws
        /// NullReferenceException.
        /// </summary>
        public void SetDeviceInfo(DeviceInformation info)
        {
            this.SystemId = info.SystemId;
            this.ManufacturerName = info.ManufacturerName;
            this.ModelNumber = info.ModelNumber;
            this.SerialNumber = info.SerialNumber;
            this.FirmwareVersion = info.FirmwareVersion;
            this.HardwareVersion = info.HardwareVersion;

        }

        /// <summary>
        /// Nulls the same six fields SetDeviceInfo writes, so GetDeviceInfo afterwards returns an
        /// object with every field null.
        /// </summary>
        public void ClearDeviceInfo()
        {
            this.SystemId = null;
            this.ManufacturerName = null;
            this.ModelNumber = null;
            this.SerialNumber = null;
            this.FirmwareVersion = null;
            this.HardwareVersion = null;

        }
        #endregion


    }
}
