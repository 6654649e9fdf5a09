/*
 * Handles fault work for the device through three objects from the device factory: the
 * annunciation status, the command control point and the status object. It listens for
 * annunciation indications, maps each one to a fault category, persists the latest as LastEvent
 * and raises FaultEvent. It also writes deactivate-device and acknowledge-alarm commands and
 * interprets their control-point responses. Deactivation is tracked in the base class's
 * CurrentAction and acknowledgement in the separate _systemFaultAction, and OnCommandControlPoint
 * routes each response by checking those two in that order. A successful deactivation also marks
 * the active device document inactive and records the time in user preferences.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Interfaces;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices
{
    /// <summary>
    ///     all services dealing with the control point should go through this class
    ///     if you want to manually updates any characteristic related to the
    ///     control point use this class
    /// </summary>
    public class IDDSystemFaultController : IDDController, ISystemFaultController
    {
        /// <summary>
        /// Used only when finalizing a deactivation, to put the deactivated device on the black
        /// list.
        /// </summary>
        private readonly IBleDeviceDoorMan _bleDeviceDoorMan;

        private readonly IBleUserPreferences _userPref;

        /// <summary>
        /// Backing field for LastEvent. Writes go through the property setter so that every new
        /// event is persisted.
        /// </summary>
        private IDDSystemFaultEventArgs _lastEvent;

        /// <summary>
        /// Holds the pending acknowledge-alarm action from a successful write until its response is
        /// handled. While it is non-null with AcknowledgeAlarm, OnCommandControlPoint can route
        /// responses to OnAcknowledgeAlarmCCP.
        /// </summary>
        public IIDDControllerAction _systemFaultAction { get; protected set; }

        public event EventHandler<IDDEventArgsBase> FaultEvent;

        public IDDSystemFaultEventArgs LastEvent
        {
            get => _lastEvent;
            // The field is assigned before the save, so the value read back through LastEvent and
            // saved to the controller document is the new event.
            private set
            {
                _lastEvent = value;
                ControllerDoc.SaveIddSystemFaultEvent(LastEvent);
            }
        }

        public IDDSystemFaultController(IBleUserPreferences userPref,
            IIDDControllerDocumentFactory controllerDocumentFactory,
            IIDDDeviceFactory deviceFactory,
            IIDDService iddDataService,
            IIDDControllerAction action,
            IActivityLogService activityLogService,
            IBleDeviceDoorMan bleDeviceDoorMan
            ) : base(
            controllerDocumentFactory,
            deviceFactory,
            iddDataService,
            action,
            activityLogService)
        {
            _userPref = userPref;
            _bleDeviceDoorMan = bleDeviceDoorMan;
        }

        /// <summary>
        ///     base on the pairing state and which command is being executed
        ///     the status of the controller will change
        /// </summary>
        public IDDControllerStatus IsReady
        {
            get
            {
                // The three factory objects are checked before the base status so that callers
                // acting on Ready or Busy can use them without a null check. If any one is null
                // the result is ControllerNull; otherwise the base status passes through
                // unchanged.
                if (_iddDeviceFactory.CreateAnnuciationStatus() == null ||
                    _iddDeviceFactory.CreateCommandControlPoint() == null ||
                    _iddDeviceFactory.CreateIddStatus() == null)
                    return IDDControllerStatus.ControllerNull;

                return IsControllerReady;
            }
        }

        /// <summary>
        /// Removes both handlers and turns off annunciation indications, undoing what
        /// RegisterForFaultEvents and the command methods attach.
        /// </summary>
        protected override void ControllerReset()
        {
            _iddDeviceFactory.CreateAnnuciationStatus().AnnunciationEvent -= OnAnnunciationEvent;
            _iddDeviceFactory.CreateCommandControlPoint().OnIDDCommandControlPointEvent -= OnCommandControlPoint;
            _iddDeviceFactory.CreateAnnuciationStatus().DeRegisterForIndications();
        }

        /// <summary>
        /// Changes CurrentAction itself before reporting it, so the error state stays on the
        /// controller's action after the event. The event carries no Fault category. The state
        /// defaults to Idle when none is given.
        /// </summary>
        private void OnControllerError(IDDCommandState state = IDDCommandState.Idle)
        {
            BleLogger.Debug($"OnControllerError Invoke Event {state}");
            CurrentAction.State = state;
            FaultEvent?.Invoke(this, new IDDSystemFaultEventArgs {Action = CurrentAction});
        }

        /// <summary>
        /// Reports the given action with whatever state the caller has already set on it.
        /// CurrentAction is not modified.
        /// </summary>
        private void OnControllerError(IIDDControllerAction action)
        {
            BleLogger.Debug($"OnControllerError Invoke Event {action.Command} {action.State}");
            FaultEvent?.Invoke(this, new IDDSystemFaultEventArgs {Action = action});
        }

        /// <summary>
        ///     subscribe to annunciation indication / charactesistic of the servicev 
        ///     to detect device and user pump fault
        /// </summary>
        /// <returns></returns>
        public IDDControllerStatus RegisterForFaultEvents()
        {
            // Only Ready subscribes. Busy, ControllerNull or any other status is returned
            // unchanged, so the caller can see why nothing happened. The handler is attached
            // before indications are enabled, so an indication arriving right after enabling still
            // has a listener.
            var status = IsReady;
            BleLogger.Debug($"RegisterForFaultEvents: {status}");
            if (status == IDDControllerStatus.Ready)
            {
                _iddDeviceFactory.CreateAnnuciationStatus().AnnunciationEvent += OnAnnunciationEvent;
                _iddDeviceFactory.CreateAnnuciationStatus().RegisterForIndications();
                status = IDDControllerStatus.Success;
            }

            return status;
        }

        /// <summary>
        ///     unsubscribe to annunciation indication / charactesistic of the servicev 
        ///     to detect device and user pump fault
        /// </summary>
        /// <returns></returns>
        public IDDControllerStatus DeregisterForFaultEvents()
        {
            var status = IsReady;
            // Unlike the command methods, a Busy controller is not deregistered; Busy is returned
            // as is.
            if (status == IDDControllerStatus.Ready)
            {
                BleLogger.Debug("DeregisterForFaultEvents");
                _iddDeviceFactory.CreateAnnuciationStatus().AnnunciationEvent -= OnAnnunciationEvent;
                _iddDeviceFactory.CreateAnnuciationStatus().DeRegisterForIndications();
                status = IDDControllerStatus.Success;
            }

            return status;
        }

        public IDDControllerStatus DeactivateDevice()
        {
            BleLogger.Debug("IDDSystemFaultController DeactivateDevice");
            var status = IsReady;
            // Commands are allowed while Busy as well as Ready, unlike fault registration, which
            // needs Ready.
            if (status == IDDControllerStatus.Ready || status == IDDControllerStatus.Busy)
            {
                // slap on the listener!
                _iddDeviceFactory.CreateCommandControlPoint().OnIDDCommandControlPointEvent +=
                    OnCommandControlPoint;
                // Indications are enabled before the write so the device's response reaches
                // OnCommandControlPoint.
                _iddDeviceFactory.CreateCommandControlPoint().RegisterForIndications();
                // CurrentAction is updated only when the write reports success. On a failed write
                // the caller gets back the Ready or Busy status, and no pending command is
                // recorded.
                if (_iddDeviceFactory.CreateCommandControlPoint().WriteDeactivateDevice())
                {
                    // Setting DeactivateDevice on CurrentAction is what makes
                    // OnCommandControlPoint route the next response to OnDeactivateCCP.
                    SetControllerCommand(IDDCommand.DeactivateDevice);
                    CurrentAction.State = IDDCommandState.Pending;
                    status = IDDControllerStatus.Success;
                }
            }

            BleLogger.Debug($"IDDSystemFaultController DeactivateDevice: {status}");
            return status;
        }

        public IDDControllerStatus AcknowledgeAlarm(IDDAdvisoryType type)
        {
            BleLogger.Debug($"IDDSystemFaultController AcknowledgeAlarm: {type}");
            var status = IsReady;
            if (status == IDDControllerStatus.Ready || status == IDDControllerStatus.Busy)
            {
                // slap on the listener!
                _iddDeviceFactory.CreateCommandControlPoint().OnIDDCommandControlPointEvent +=
                    OnCommandControlPoint;
                _iddDeviceFactory.CreateCommandControlPoint().RegisterForIndications();
                if (_iddDeviceFactory.CreateCommandControlPoint().WriteAcknowledgeAlarm(type))
                {
                    // The acknowledgement goes into its own action and leaves CurrentAction
                    // untouched, so a command already held there is not replaced.
                    _systemFaultAction = new IDDControllerAction
                    {
                        Command = IDDCommand.AcknowledgeAlarm,
                        State = IDDCommandState.Pending
                    };
                    status = IDDControllerStatus.Success;
                }
            }

            BleLogger.Debug($"IDDSystemFaultController AcknowledgeAlarm: {status}");
            return status;
        }

        /// <summary>
        ///     handle "deactivate" response from the control point
        /// </summary>
        /// <param name="opCode">this should be ResponseCode only</param>
        /// <param name="operand">
        ///     this should contain OpCodeResponse and Success
        ///     or error code
        /// </param>
        private async Task OnDeactivateCCP(CCPOpCode opCode, byte[] operand)
        {
            // Bytes 0 and 1 of the operand are read as the echoed request op code and byte 2 as
            // the response code. An operand shorter than three bytes makes these reads throw.
            var opCodeResponse = (CCPOpCode) BitConverter.ToUInt16(operand, 0);
            var responseCode = (CCPResponseCode) operand[2];
            BleLogger.Debug($"OnStopAlarmOrDeactivateCCP: {opCodeResponse}");
            // There are three failure outcomes. An echoed op code other than
            // AcknowledgeOrDeactivate gives CommandOutOfSync. A received op code other than
            // ResponseCode gives Error. A response code other than Success also gives Error.
            if (opCodeResponse == CCPOpCode.AcknowledgeOrDeactivate)
            {
                // The received op code is stored on CurrentAction before it is checked, so error
                // events also carry the op code that actually arrived.
                CurrentAction.OpCode = opCode;
                if (CurrentAction.OpCode == CCPOpCode.ResponseCode)
                {
                    if (responseCode == CCPResponseCode.Success)
                    {
                        CurrentAction.State = IDDCommandState.Complete;
                        // Completion is announced with Fault set to System before the bookkeeping
                        // runs, so subscribers hear of it even if the finalization later stalls on
                        // the save.
                        FaultEvent?.Invoke(this,
                            new IDDSystemFaultEventArgs {Fault = IDDSystemFaultType.System, Action = CurrentAction});
                        // do the bookkeeping
                        await FinalizeDeactivation();
                    }
                    else
                    {
                        OnControllerError(IDDCommandState.Error);
                    }
                }
                else
                {
                    OnControllerError(IDDCommandState.Error);
                }
            }
            else
            {
                OnControllerError(IDDCommandState.CommandOutOfSync);
            }
        }

        /// <summary>
        /// Resets the command to None, so later control-point events no longer route to
        /// OnDeactivateCCP, then clears the control-point and status listeners. If an active device
        /// document exists, it may black-list the device and then stamps the deactivation time. It
        /// marks the document inactive and saves it under the device's OsIdentifier. A failed save
        /// is only logged as a warning; nothing is retried or reported to callers.
        /// </summary>
        private async Task FinalizeDeactivation()
        {
            SetControllerCommand(IDDCommand.None);
            _iddDeviceFactory.CreateCommandControlPoint().SetOpToComplete();
            _iddDeviceFactory.CreateCommandControlPoint().ClearEventListeners();
            _iddDeviceFactory.CreateIddStatus().ClearEventListeners();
            var currentDevice = _iddDataService.GetActiveIDDDeviceDoc();
            if (currentDevice != null)
            {
                // Black-listing happens only when the current device's service template asks for
                // it. Its failure is caught and logged, so the document is still marked inactive
                // and saved.
                if (_iddDeviceFactory.GetCurrentDevice().ServiceTemplate.ApplyBlackListToOldDevices)
                    try
                    {
                        _bleDeviceDoorMan.RegisterDeviceToBlackList(currentDevice.OsIdentifier);
                    }
                    catch (Exception e)
                    {
                        BleLogger.Error($"Failure to add device to black list", e);
                    }

                _userPref.SetDateTime(IDDDeviceDocument.DeactiveDeviceTag, DateTimeOffset.Now);
                currentDevice.LastConnectDate = DateTimeOffset.Now;
                currentDevice.IsActiveDevice = false;
                var saved = await _iddDataService.SaveIddDeviceDocument(currentDevice, currentDevice.OsIdentifier);
                if (!saved)
                {
                    var error = $"Failure to set active device {currentDevice.OsIdentifier} to be inactive";
                    BleLogger.Warn(error, new DataMisalignedException(error));
                }
            }
        }

        /// <summary>
        ///     handle "acknowledge alarm" response from the control point
        /// </summary>
        /// <param name="opCode">this should be ResponseCode only</param>
        /// <param name="operand">
        ///     this should contain OpCodeResponse and Success
        ///     or error code
        /// </param>
        private void OnAcknowledgeAlarmCCP(CCPOpCode opCode, byte[] operand)
        {
            // Same operand layout as the deactivate response: two bytes of echoed op code, then
            // one response byte.
            var opCodeResponse = (CCPOpCode) BitConverter.ToUInt16(operand, 0);
            var responseCode = (CCPResponseCode) operand[2];
            BleLogger.Debug($"OnStopAlarmOrDeactivateCCP: {opCodeResponse}");
            if (opCodeResponse == CCPOpCode.AcknowledgeOrDeactivate)
            {
                // The op code and the state are set on _systemFaultAction before it is passed to
                // OnControllerError, which reports the action as given.
                _systemFaultAction.OpCode = opCode;
                if (_systemFaultAction.OpCode == CCPOpCode.ResponseCode)
                {
                    if (responseCode == CCPResponseCode.Success)
                    {
                        _systemFaultAction.State = IDDCommandState.Complete;
                        FaultEvent?.Invoke(this,
                            new IDDSystemFaultEventArgs {Fault = IDDSystemFaultType.System, Action = _systemFaultAction});
                    }
                    else
                    {
                        _systemFaultAction.State = IDDCommandState.Error;
                        OnControllerError(_systemFaultAction);
                    }
                }
                else
                {
                    _systemFaultAction.State = IDDCommandState.Error;
                    OnControllerError(_systemFaultAction);
                }
                // Cleared after every response whose echoed op code matches, whether it succeeded
                // or failed. On an out-of-sync response the action is kept, so a later matching
                // response can still complete it.
                _systemFaultAction = null;
            }
            else
            {
                _systemFaultAction.State = IDDCommandState.CommandOutOfSync;
                OnControllerError(_systemFaultAction);
            }
        }

        /// <summary>
        ///     default event handler for annunciation event in IDD
        /// </summary>
        private void OnAnnunciationEvent(object sender, IDDAnnunciationEventArgs eventArgs)
        {
            BleLogger.Debug("OnAnnunciationEvent | Fault Occured!");
            OnFaultDetected(eventArgs);
        }

        /// <summary>
        ///     default event handler for CCP event
        /// </summary>
        private async void OnCommandControlPoint(object sender,
            IDDControlPointEventArgs<CCPOpCode> eventArgs)
        {
            // Deactivation takes precedence. While CurrentAction holds DeactivateDevice, every
            // response goes to OnDeactivateCCP, and only otherwise is a pending acknowledgement
            // considered. The null-conditional makes a null _systemFaultAction mean that no
            // acknowledgement is pending.
            if (CurrentAction.Command == IDDCommand.DeactivateDevice)
            {
                await OnDeactivateCCP((CCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
            }
            else if (_systemFaultAction?.Command == IDDCommand.AcknowledgeAlarm)
            {
                OnAcknowledgeAlarmCCP((CCPOpCode) eventArgs.Data.OpCode, eventArgs.Data.Operand);
            }
            else
                BleLogger.Debug(
                    $"OnCommandControlPoint | Not interested: {CurrentAction.Command} | {eventArgs.Data.OpCode}");
        }

        private async void OnFaultDetected(IDDAnnunciationEventArgs eventArgs)
        {
            // The category is computed first, but the bolus handling below runs before the event
            // is recorded or raised.
            var systemType = GetSystemFaultType(eventArgs.Type);
            if(CurrentAction.Command.Equals(IDDCommand.SetBolus)) {
                // Only an occlusion during a bolus finalizes the dose, with Error status, the last
                // units delivered and the annunciation type as the error code. Any other fault
                // during a bolus is only recorded and raised.
                if (eventArgs.Type.Equals(Convert.ToUInt16(IDDAnnunciationType.OcclusionDetected)))
                {
                    await _iddDeviceFactory.GetCurrentDevice()
                        .FinalizeDose(this.UniqueCurrentBolusId, IDDBolusDoseStatus.CompleteStatus.Error, this.GetLastUnitsDeliveredUpdated(), null, "Occulsion occured during bolus", Convert.ToInt32(eventArgs.Type));
                }
            }
            BleLogger.Debug(
                $"OnAnnunciationEvent | Fault Occured | Type {systemType} | Details {(IDDAnnunciationType) eventArgs.Type}");
            // Assigning through the property persists the event. The same object is then passed to
            // FaultEvent, so subscribers and the saved copy share it.
            LastEvent = new IDDSystemFaultEventArgs
            {
                Fault = systemType,
                Type = (IDDAnnunciationType) eventArgs.Type,
                Details = eventArgs,
                Action = CurrentAction
            };
            FaultEvent?.Invoke(this, LastEvent);
        }

        /// <summary>
        /// Several annunciation types share one category. For example, ReservoirLow and
        /// ReservoirEmpty give Reservoir, BatteryFull gives Battery, and OcclusionDetected gives
        /// Mechanical. Any value not listed, including a number with no enum member, gives Unknown.
        /// </summary>
        private IDDSystemFaultType GetSystemFaultType(ushort type)
        {
            switch ((IDDAnnunciationType) type)
            {
                case IDDAnnunciationType.SystemIssue:
                    return IDDSystemFaultType.System;
                case IDDAnnunciationType.MechanicalIssue:
                case IDDAnnunciationType.OcclusionDetected:
                    return IDDSystemFaultType.Mechanical;
                case IDDAnnunciationType.ReservoirIssue:
                case IDDAnnunciationType.ReservoirEmpty:
                case IDDAnnunciationType.ReservoirLow:
                    return IDDSystemFaultType.Reservoir;
                case IDDAnnunciationType.PrimingIssue:
                case IDDAnnunciationType.PowerSourceInsufficient:
                    return IDDSystemFaultType.System;
                case IDDAnnunciationType.BatteryEmpty:
                case IDDAnnunciationType.BatteryLow:
                case IDDAnnunciationType.BatteryMedium:
                case IDDAnnunciationType.BatteryFull:
                    return IDDSystemFaultType.Battery;
                case IDDAnnunciationType.TemperatureOutOfRange:
                case IDDAnnunciationType.AirPressureOutOfRange:
                    return IDDSystemFaultType.System;
                case IDDAnnunciationType.BolusCanceled:
                    return IDDSystemFaultType.Bolus;
                case IDDAnnunciationType.MaxDelivery:
                    return IDDSystemFaultType.Mechanical;
                case IDDAnnunciationType.DateTimeIssue:
                case IDDAnnunciationType.Temperature:
                case IDDAnnunciationType.Expiring:
                case IDDAnnunciationType.Expired:
                    return IDDSystemFaultType.System;
                default:
                    return IDDSystemFaultType.Unknown;
            }
        }
    }
}
