using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Util;
using Newtonsoft.Json;

namespace LANBEREX.BLE.Mobile.Devices
{
    /// <summary>
    /// Document to store state of current iddcontroller operation.
    /// This can be serialized into json and written to disk for recovery.
    /// </summary>
    public class IDDControllerDocument : BleNotifyingObject, IIDDControllerDocument
    {
        /// <summary>
        /// Serialisable snapshot of the controller state. Enum values are stored as their names and
        /// parsed back, so renaming an enum member breaks documents that were saved earlier.
        /// </summary>
        public const string DocumentModified = "DocumentModified";

        double _unitsRemainingInReservoir;

        string _commandState;

        string _ccpOpCode;

        string _command;

        int _lastBolusId;
        string _lastBolusUniqueId;

        bool _isPrimed;

        #region system fault properties

        string _systemFaultType;
        string _faultCommand;
        string _faultCCPOpCode;
        string _faultCommandState;
        int _annunciationType;
        int _annunciationInstanceId;

        #endregion

        /// <summary>
        /// Indicates that we are currently Primed most likely after an Init or Reconnect.  Init only needs reconnect
        /// to get here since it is performed once.
        /// </summary>
        [JsonProperty(PropertyName = "idd.isPrimed")]
        public bool IsPrimed
        {
            get { return _isPrimed; }
            private set { _isPrimed = value; }
        }

        /// <summary>
        /// The last bolus id returned by the idd device for this app session, used to cancel the bolus.
        /// </summary>
        [JsonProperty(PropertyName = "idd.lastBolusId")]
        public int LastBolusId
        {
            get { return _lastBolusId; }
            private set { _lastBolusId = value; }
        }

        /// <summary>
        /// The last unique bolus id (bolus id and a random guid) used for tracking a session's bolus delivery.
        /// </summary>
        [JsonProperty(PropertyName = "idd.lastBolusUniqueId")]
        public string LastBolusUniqueId
        {
            get { return _lastBolusUniqueId; }
            private set { _lastBolusUniqueId = value; }
        }

        [JsonProperty(PropertyName = "idd.unitsremaininginreservoir")]
        public double UnitsRemainingInReservoir
        {
            get { return _unitsRemainingInReservoir; }
            private set { _unitsRemainingInReservoir = value; }
        }

        /// <summary>
        /// Current command that was being performed when the idd notifies back of some crucial error indicated by systemFaultType
        /// </summary>
        [JsonProperty(PropertyName = "idd.command")]
        public string Command
        {
            get { return _command; }
            private set { _command = value; }
        }

        /// <summary>
        /// Current op code being processed by the idd.
        /// </summary>
        [JsonProperty(PropertyName = "idd.ccpOpCode")]
        public string CCPOpCode
        {
            get { return _ccpOpCode; }
            private set { _ccpOpCode = value; }
        }

        /// <summary>
        /// Command state being processed by the idd
        /// </summary>
        [JsonProperty(PropertyName = "idd.commandState")]
        public string CommandState
        {
            get { return _commandState; }
            private set { _commandState = value; }
        }

        [JsonProperty(PropertyName = "idd.systemFaultType")]
        public string SystemFaultType
        {
            get { return _systemFaultType; }
            private set { _systemFaultType = value; }
        }

        /// <summary>
        /// Command that caused the error being processed by the idd
        /// </summary>
        [JsonProperty(PropertyName = "idd.faultCommand")]
        public string FaultCommand
        {
            get { return _faultCommand; }
            private set { _faultCommand = value; }
        }

        /// <summary>
        /// OpCode that caused the error being processed by the idd
        /// </summary>
        [JsonProperty(PropertyName = "idd.faultCCPOpCode")]
        public string FaultCCPOpCode
        {
            get { return _faultCCPOpCode; }
            private set { _faultCCPOpCode = value; }
        }

        /// <summary>
        /// Command state that caused the error being processed by the idd
        /// </summary>
        [JsonProperty(PropertyName = "idd.FaultCommandState")]
        public string FaultCommandState
        {
            get { return _faultCommandState; }
            private set { _faultCommandState = value; }
        }

        /// <summary>
        /// Identifies the type/category of this Annunciation for tagging and sorting of annunciations (but not the meaning of it).
        /// </summary>
        [JsonProperty(PropertyName = "idd.annunciationType")]
        public int AnnunciationType
        {
            get { return _annunciationType; }
            private set { _annunciationType = value; }
        }

        /// <summary>
        /// Identifies the annunciation instance with additional supporting information. May support case when (many) instances
        /// of the same type can occur at one time such as support pump diagnostic annunciations to indicates second of multiple
        /// open circuits in pump module.
        /// </summary>
        [JsonProperty(PropertyName = "idd.annunciationInstanceId")]
        public int AnnunciationInstanceId
        {
            get { return _annunciationInstanceId; }
            private set { _annunciationInstanceId = value; }
        }

        bool _hasActiveBasal;
        [JsonProperty(PropertyName = "idd.hasActiveBasal")]
        public bool HasActiveBasal
        {
            get { return _hasActiveBasal; }
            set { _hasActiveBasal = value; }
        }

        public IDDControllerDocument()
        { }

        public void SaveIddCommandAction(IIDDControllerAction action)
        {
            BleLogger.Debug(nameof(SaveIddCommandAction));
            SetProperty(ref _command, action.Command.ToString(), nameof(Command));
            SetProperty(ref _ccpOpCode, action.OpCode.ToString(), nameof(CCPOpCode));
            SetProperty(ref _commandState, action.State.ToString(), nameof(CommandState));
        }

        /// <summary>
        /// Enum.Parse throws if no command was ever saved, because the string is then null, or if
        /// the stored name no longer exists.
        /// </summary>
        public IIDDControllerAction GetIddCommandAction()
        {
            return new IDDControllerAction
            {
                Command = (IDDCommand)Enum.Parse(typeof(IDDCommand), Command),
                OpCode = (CCPOpCode)Enum.Parse(typeof(CCPOpCode), CCPOpCode),
                State = (IDDCommandState)Enum.Parse(typeof(IDDCommandState), CommandState)
            };
        }

        public void SaveIsPrimed(bool isPrimed)
        {
            BleLogger.Debug(nameof(SaveIsPrimed));
            SetProperty(ref _isPrimed, isPrimed, nameof(IsPrimed));
        }

        public void SaveLastBolusId(int id)
        {
            BleLogger.Debug(nameof(SaveLastBolusId));
            SetProperty(ref _lastBolusId, id, nameof(LastBolusId));
        }

        public void SaveLastBolusUniqueId(string id)
        {
            BleLogger.Debug(nameof(SaveLastBolusUniqueId));
            SetProperty(ref _lastBolusUniqueId, id, nameof(LastBolusUniqueId));
        }

        public void UpdateUnitsRemainingInReservoir(double unitsRemainingInRes)
        {
            BleLogger.Debug(nameof(UpdateUnitsRemainingInReservoir));
            SetProperty(ref _unitsRemainingInReservoir, unitsRemainingInRes, nameof(UnitsRemainingInReservoir));
        }

        public void SaveIddSystemFaultEvent(IDDSystemFaultEventArgs faultEvent)
        {
            BleLogger.Debug(nameof(SaveIddSystemFaultEvent));

            SetProperty(ref _systemFaultType, faultEvent.Fault.ToString(), nameof(SystemFaultType));

            SetProperty(ref _annunciationInstanceId, faultEvent.Details.InstanceId, nameof(AnnunciationInstanceId));
            SetProperty(ref _annunciationType, faultEvent.Details.Type, nameof(AnnunciationType));

            SetProperty(ref _faultCommand, faultEvent.Action.Command.ToString(), nameof(FaultCommand));
            SetProperty(ref _faultCCPOpCode, faultEvent.Action.OpCode.ToString(), nameof(FaultCCPOpCode));
            SetProperty(ref _faultCommandState, faultEvent.Action.State.ToString(), nameof(FaultCommandState));
        }

        /// <summary>
        /// Throws when no fault was saved. The annunciation values are narrowed to ushort.
        /// </summary>
        public IDDSystemFaultEventArgs GetIddSystemFaultEvent()
        {
            BleLogger.Debug(nameof(GetIddSystemFaultEvent));

            return new IDDSystemFaultEventArgs
            {
                Fault = (IDDSystemFaultType)Enum.Parse(typeof(IDDSystemFaultType), SystemFaultType),
                Details = new IDDAnnunciationEventArgs
                {
                    InstanceId = (ushort)AnnunciationInstanceId,
                    Type = (ushort)AnnunciationType
                },
                Action = new IDDControllerAction
                {
                    Command = (IDDCommand)Enum.Parse(typeof(IDDCommand), FaultCommand),
                    OpCode = (CCPOpCode)Enum.Parse(typeof(CCPOpCode), FaultCCPOpCode),
                    State = (IDDCommandState)Enum.Parse(typeof(IDDCommandState), FaultCommandState)
                }
            };
        }

        /// <summary>
        /// Restores only recovery data. Command, state and fault fields are left as they are; the
        /// bolus id is narrowed to 16 bits, matching the device id.
        /// </summary>
        public void LoadFromDocument(IIDDControllerDocument controllerDocument)
        {
            SaveIsPrimed(controllerDocument.IsPrimed);
            // The cast keeps only the low 16 bits, so a stored id outside ushort range would
            // change.
            SaveLastBolusId((ushort)controllerDocument.LastBolusId);
            SaveLastBolusUniqueId(controllerDocument.LastBolusUniqueId);
            UpdateUnitsRemainingInReservoir(controllerDocument.UnitsRemainingInReservoir);
            SaveHasActiveBasal(controllerDocument.HasActiveBasal);
        }

        public void SaveHasActiveBasal(bool hasActiveBasal)
        {
            BleLogger.Debug(nameof(SaveHasActiveBasal));
            SetProperty(ref _hasActiveBasal, hasActiveBasal, nameof(HasActiveBasal));
        }
    }
}
