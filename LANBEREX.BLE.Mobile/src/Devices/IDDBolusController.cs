/*
 * Runs an insulin bolus on the IDD and lets a running one be cancelled, raising IDDBolusEvent as
 * each step happens. SetBolus writes the dose to the command control point and marks the action
 * Pending. OnCommandControlPoint routes each response to the set or cancel handler, which moves
 * the shared CurrentAction through Started. IDD status indications then move it to OnGoing, pass
 * reservoir progress to the base class and, once the device is Ready again, finish the dose record
 * and call ControllerReset. Each step checks the Command and State left by the step before, so
 * events that arrive out of order end in Error or CommandOutOfSync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices
{
    /// <summary>
    /// Used to control the Bolus Service on the IDD
    /// </summary>
    public class IDDBolusController : IDDController, IIDDBolusController
    {
        /// <summary>
        /// Units of the requested bolus, fraction included; it is reported to the dose record and
        /// used as the reservoir tracking target, and is zeroed on every reset.
        /// </summary>
        float _activeBolusAmount = 0;

        readonly string TAG = nameof(IDDBolusController);

        /// <summary>
        /// Creates a new instance of IDDBolusController
        /// </summary>
        /// <param name="controllDocumentFactory"></param>
        /// <param name="deviceFactory"></param>
        /// <param name="iddDataService"></param>
        /// <param name="action"></param>
        /// <param name="activityLogService"></param>
        public IDDBolusController(IIDDControllerDocumentFactory controllDocumentFactory, IIDDDeviceFactory deviceFactory,
                                  IIDDService iddDataService, IIDDControllerAction action, IActivityLogService activityLogService) : base(controllDocumentFactory, deviceFactory, iddDataService, action, activityLogService)
        {
        }

        /// <summary>
        /// used to register callbacks to receive IDD Controller Bolus events (BolusOnGoing, BolusComplete, etc)
        /// </summary>
        public event EventHandler<IDDEventArgsBase> IDDBolusEvent;

        /// <summary>
        /// Whether a bolus is in progress or not
        /// </summary>
        public bool IsBolusActive
        {
            get
            {
                // Pending is not counted, so this stays false between the bolus write and the
                // device's SetBolusRsp. It also turns false as soon as CancelBolus switches the
                // command to CancelBolus.
                return CurrentAction.Command == IDDCommand.SetBolus && (CurrentAction.State == IDDCommandState.OnGoing || CurrentAction.State == IDDCommandState.Started);
            }
        }

        /// <summary>
        /// Check to see whether the Bolus controller is ready to accept another task.
        /// </summary>
        public IDDControllerStatus IsBolusReady
        {
            get
            {
                // Returns ControllerNull when either factory call yields null; otherwise the base
                // readiness decides (Ready, Busy or Disconnected).
                return _iddDeviceFactory.CreateCommandControlPoint() == null || _iddDeviceFactory.CreateIddStatus() == null ? IDDControllerStatus.ControllerNull : IsControllerReady;
            }
        }

        protected override void ControllerReset()
        {
            // The base reset runs first so the log record is marked successful while the state is
            // still Complete, before it is set back to Idle.
            base.ControllerReset();

            ResetBolus();

            // Both handlers are detached and indications deregistered, so later indications reach
            // this controller only after SetBolus or CancelBolus subscribes again.
            _iddDeviceFactory.CreateIddStatus().OnIDDStatusUpdate -= OnStatusUpdate;
            _iddDeviceFactory.CreateCommandControlPoint().OnIDDCommandControlPointEvent -= OnCommandControlPoint;

            _iddDeviceFactory.CreateCommandControlPoint().SetOpToComplete();

            _iddDeviceFactory.CreateIddStatus().DeRegisterForIndications();
            _iddDeviceFactory.CreateCommandControlPoint().DeRegisterForIndications();
        }

        /// <summary>
        /// Establish the current bolus units to setup on the IDD
        /// </summary>
        /// <param name="amount">Float amount</param>
        /// <returns>IDDControllerStatus</returns>
        public IDDControllerStatus SetBolus(float amount)
        {
            // Only Ready goes on to write; ControllerNull, Busy or Disconnected is returned
            // unchanged.
            IDDControllerStatus status = IsBolusReady;

            if (status == IDDControllerStatus.Ready)
            {
                // The response handler is subscribed and indications enabled before the write, so
                // the handler is in place when the SetBolusRsp indication arrives.
                _iddDeviceFactory.CreateCommandControlPoint().OnIDDCommandControlPointEvent += OnCommandControlPoint;
                _iddDeviceFactory.CreateCommandControlPoint().RegisterForIndications();

                //we send units * 20 because of Resolution 0.05 units per increment
                bool command = _iddDeviceFactory.CreateCommandControlPoint().WriteSetBolus((ushort)(amount * _multiplier));

                // The stored amount keeps its fraction, so 2.5 is kept as 2.5 while the device
                // receives 50 increments.
                _activeBolusAmount = amount;

                if (command)
                {
                    // SetControllerCommand leaves the state Idle and opens a new log record.
                    // Pending is set next because OnWriteSetBolus acts on the response only in
                    // that state.
                    SetControllerCommand(IDDCommand.SetBolus);

                    CurrentAction.State = IDDCommandState.Pending;

                    status = IDDControllerStatus.Success;
                }
                else
                {
                    // A failed write reports Busy and leaves the command and state unchanged.
                    status = IDDControllerStatus.Busy;
                }
            }

            return status;
        }

        /// <summary>
        /// Responses that arrive while the current command is not SetBolus are ignored here, unlike
        /// the cancel path, which reports them as out of sync.
        /// </summary>
        void OnWriteSetBolus(CCPOpCode opCode, byte[] operand)
        {
            if (CurrentAction.Command == IDDCommand.SetBolus)
            {
                if (opCode == CCPOpCode.ResponseCode)
                {
                    CurrentAction.OpCode = opCode;
                    CurrentAction.State = IDDCommandState.Error;

                    // The error path runs even if the response comes after Started, because a
                    // ResponseCode is accepted in any state.
                    OnResponseCodeError(CurrentAction.OpCode, operand);
                }
                else if (opCode == CCPOpCode.SetBolusRsp)
                {
                    CurrentAction.OpCode = opCode;

                    //No further event if in Error.
                    if (CurrentAction.State == IDDCommandState.Pending)
                    {
                        CurrentAction.State = IDDCommandState.Started;

                        // The bolus id is read from the first two bytes of the operand as an
                        // unsigned 16-bit value.
                        int bolusId = BitConverter.ToUInt16(operand, 0);

                        // this value is used to detect a cancel bolus.  for most reports useage
                        // refer to UniqueCurrentBolusId
                        CurrentBolusId = bolusId;

                        // a unique bolus id value is generated from bolusId to use in reporting
                        // e.g. bolus records.  it takes the form <bolusId>-<random guid>
                        GenerateAndSetUniqueBolusId();

                        // The dose record is opened with the requested units, e.g. 2.5, and keyed
                        // by the unique id, so FinalizeDose must later pass the same id.
                        _iddDeviceFactory.GetCurrentDevice()
                                         .AddDoseEvent(_activeBolusAmount,
                                                       UniqueCurrentBolusId);

                        IDDBolusEvent?.Invoke(this, new IDDBolusEventArgs { Action = CurrentAction, Id = CurrentBolusId });

                        //register for IDD status changes after writing the bolus
                        _iddDeviceFactory.CreateIddStatus().OnIDDStatusUpdate += OnStatusUpdate;
                        // Status indications are enabled only after the device confirms the bolus.
                        // Progress and completion updates therefore begin in state Started.
                        _iddDeviceFactory.CreateIddStatus().RegisterForIndications();
                    }
                }
            }
        }

        void GenerateAndSetUniqueBolusId()
        {
            // For example, bolus id 7 gives "7-" followed by a new GUID. The value is stored in
            // the controller document and so survives with it.
            UniqueCurrentBolusId = $"{CurrentBolusId}-{Guid.NewGuid()}";
        }


        async Task OnSetBolusComplete(IDDStatusUpdateEventArgs eventArgs)
        {
            //only want complete event ONCE but also want to get Reservoir Remaining updates so Idle+BolusRunning
            CurrentAction.State = IDDCommandState.Complete;

            // Reservoir values arrive in increments and are divided by 20, so 2960 is stored as
            // 148 units.
            ControllerDoc.UpdateUnitsRemainingInReservoir(eventArgs.ReserviorRemaining / _multiplier);

            IDDBolusEventArgs iddBolusEventArgs = new IDDBolusEventArgs { Action = CurrentAction, Id = CurrentBolusId };

            // Listeners see Complete before the dose is finalized and before the reset puts the
            // action back to Idle.
            IDDBolusEvent?.Invoke(this, iddBolusEventArgs);

            //Move status to Completed
            await _iddDeviceFactory.GetCurrentDevice().FinalizeDose(UniqueCurrentBolusId,
                                                                    IDDBolusDoseStatus.CompleteStatus.Complete,
                                                                    _activeBolusAmount, null, null, 0);

            // The reset comes last because it zeroes _activeBolusAmount, which FinalizeDose above
            // still reads.
            ControllerReset();
        }

        /// <summary>
        /// Stops any bolus that is currently being administered by the IDD
        /// </summary>
        /// <returns>IDDControllerStatus</returns>
        public IDDControllerStatus CancelBolus()
        {
            IDDControllerStatus status;

            // Same null check as IsBolusReady, done here without needing the controller to be
            // idle.
            if (_iddDeviceFactory.CreateCommandControlPoint() == null || _iddDeviceFactory.CreateIddStatus() == null)
            {
                return IDDControllerStatus.ControllerNull;
            }

            if (IsControllerPairedConnected)
            {
                // With no active bolus there is nothing to cancel, and Ready is returned with no
                // write. A bolus still Pending counts as not active.
                if (IsBolusActive)
                {
                    // Switching to CancelBolus opens a new log record in place of the bolus one,
                    // and makes IsBolusActive false from here on.
                    SetControllerCommand(IDDCommand.CancelBolus);

                    CurrentAction.State = IDDCommandState.Pending;

                    _iddDeviceFactory.CreateCommandControlPoint().OnIDDCommandControlPointEvent -= OnCommandControlPoint;
                    _iddDeviceFactory.CreateCommandControlPoint().OnIDDCommandControlPointEvent += OnCommandControlPoint;
                    // Handlers are removed before being attached again, so each stays subscribed
                    // once until ControllerReset detaches it.
                    _iddDeviceFactory.CreateIddStatus().OnIDDStatusUpdate -= OnStatusUpdate;
                    _iddDeviceFactory.CreateIddStatus().OnIDDStatusUpdate += OnStatusUpdate;

                    // The cancel is sent for the id the device returned in SetBolusRsp, read back
                    // from the controller document.
                    _iddDeviceFactory.CreateCommandControlPoint().WriteCancelBolus(CurrentBolusId);

                    status = IDDControllerStatus.Success;
                }
                else
                {
                    status = IDDControllerStatus.Ready;
                }
            }
            else
            {
                status = IDDControllerStatus.Disconnected;
            }

            return status;
        }

        void OnWriteCancelBolus(CCPOpCode opCode, byte[] operand)
        {
            // Any cancel response that comes while the command is not CancelBolus is reported as
            // CommandOutOfSync.
            if (CurrentAction.Command == IDDCommand.CancelBolus)
            {
                if (opCode == CCPOpCode.ResponseCode)
                {
                    CurrentAction.OpCode = opCode;
                    CurrentAction.State = IDDCommandState.Error;

                    OnResponseCodeError(CurrentAction.OpCode, operand);
                }
                else if (opCode == CCPOpCode.CancelBolusRsp)
                {
                    CurrentAction.OpCode = opCode;

                    //No further event if in Error.
                    if (CurrentAction.State == IDDCommandState.Pending)
                    {
                        CurrentAction.State = IDDCommandState.Started;

                        IDDBolusEvent?.Invoke(this, new IDDBolusEventArgs { Action = CurrentAction, Id = CurrentBolusId });
                    }
                    else
                    {
                        // A CancelBolusRsp is expected only once, while the action is Pending. A
                        // repeat, or one arriving after Error, is flagged as out of sync.
                        OnBolusError(IDDCommandState.CommandOutOfSync);
                    }
                }
            }
            else
            {
                OnBolusError(IDDCommandState.CommandOutOfSync);
            }
        }

        async Task OnCancelBolusComplete(IDDStatusUpdateEventArgs eventArgs)
        {
            CurrentAction.State = IDDCommandState.Complete;

            // Same increments-to-units conversion as the completion path.
            ControllerDoc.UpdateUnitsRemainingInReservoir(eventArgs.ReserviorRemaining / _multiplier);

            IDDBolusEventArgs bolusEvent = new IDDBolusEventArgs { Action = CurrentAction, Id = CurrentBolusId };

            // The units actually delivered are used: base TotalDelivered is in increments, so 27
            // gives 27 / 20 = 1.35 units, rounded to two decimals.
            await _iddDeviceFactory.GetCurrentDevice().FinalizeDose(UniqueCurrentBolusId,
                                                                    IDDBolusDoseStatus.CompleteStatus.Cancelled,
                                                                    Math.Round(GetLastUnitsDeliveredUpdated() / _multiplier, 2), null, null, 0);

            // Here the event comes after the dose is finalized, the reverse of the set-bolus
            // completion order.
            IDDBolusEvent?.Invoke(this, bolusEvent);
            try
            {
                // AggregateException is logged only at debug level as an expected timeout. Any
                // other failure is logged as an error and not rethrown.
                ControllerReset();
            }
            catch (AggregateException aggEx)
            {
                BleLogger.Debug("expected op timeout on reset bolus controller", aggEx);
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to reset bolus controller", ex);
            }
        }

        /// <summary>
        /// Command to reset the bolus service when a bolus has completed or been canceled
        /// </summary>
        void ResetBolus()
        {
            _activeBolusAmount = 0;
        }

        #region IDD Processing

        /// <summary>
        /// Routes on the command the control point reports, not on CurrentAction; each handler then
        /// checks CurrentAction itself.
        /// </summary>
        void OnCommandControlPoint(object sender, IDDControlPointEventArgs<CCPOpCode> eventArgs)
        {
            switch (eventArgs.Command)
            {
                case CCPOpCode.SetBolus:
                    OnWriteSetBolus((CCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
                    break;

                case CCPOpCode.CancelBolus:
                    OnWriteCancelBolus((CCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Calls with no argument bind to this overload rather than to the one with a default
        /// parameter, so they always set Error.
        /// </summary>
        void OnBolusError()
        {
            CurrentAction.State = IDDCommandState.Error;

            IDDBolusEvent?.Invoke(this, new IDDBolusEventArgs { Action = CurrentAction, Id = CurrentBolusId });
        }

        /// <summary>
        /// Used to report a state other than Error. OnCancelBolusStatusUpdate passes the current
        /// state, which re-raises the event with the state unchanged.
        /// </summary>
        void OnBolusError(IDDCommandState state = IDDCommandState.Idle)
        {
            CurrentAction.State = state;

            IDDBolusEvent?.Invoke(this, new IDDBolusEventArgs { Action = CurrentAction, Id = CurrentBolusId });
        }

        /// <summary>
        /// The opcode and operand are not inspected; every ResponseCode becomes a plain Error.
        /// </summary>
        void OnResponseCodeError(CCPOpCode opCode, byte[] operand)
        {
            OnBolusError();
        }

        /// <summary>
        /// async void, since this is an event handler. Status updates go to the path for the
        /// current command and are ignored for any other command.
        /// </summary>
        async void OnStatusUpdate(object sender, IDDStatusUpdateEventArgs eventArgs)
        {
            switch (CurrentAction.Command)
            {
                case IDDCommand.SetBolus:
                    await OnSetBolusStatusUpdate(eventArgs);

                    break;

                case IDDCommand.CancelBolus:
                    await OnCancelBolusStatusUpdate(eventArgs);

                    break;
                default:
                    break;
            }
        }

        async Task OnSetBolusStatusUpdate(IDDStatusUpdateEventArgs eventArgs)
        {
            IDDOperationalState opState = eventArgs.OperationalState;

            // The first BolusRunning status after the device confirms the bolus moves Started to
            // OnGoing. It then falls through to the reservoir update below.
            if (CurrentAction.State == IDDCommandState.Started && opState == IDDOperationalState.BolusRunning)
            {
                CurrentAction.State = IDDCommandState.OnGoing;
            }

            // The device returning to Ready while a bolus is active means delivery has ended. This
            // also holds if Ready arrives while still Started, before any BolusRunning was seen.
            if (IsBolusActive && opState == IDDOperationalState.Ready)
            {
                await OnSetBolusComplete(eventArgs);
            }
            else if (IsBolusActive)
            {
                // Any other status during an active bolus feeds reservoir progress, with the
                // requested units as the target.
                OnReservoirUpdate(eventArgs.ReserviorRemaining, _activeBolusAmount);
            }
        }

        async Task OnCancelBolusStatusUpdate(IDDStatusUpdateEventArgs eventArgs)
        {
            // The cancel counts as confirmed only after CancelBolusRsp moved the state to Started.
            // Until then, updates just re-raise the event with the current state.
            if (CurrentAction.Command == IDDCommand.CancelBolus && CurrentAction.State == IDDCommandState.Started)
            {
                if (eventArgs.OperationalState == IDDOperationalState.Ready)
                {
                    await OnCancelBolusComplete(eventArgs);
                }
                else
                {
                    // Any operational state other than Ready after a confirmed cancel is treated
                    // as an error.
                    OnBolusError();
                }
            }
            else
            {
                OnBolusError(CurrentAction.State);
            }
        }

        public void CleanUp()
        {
            // All listeners on both objects are cleared, including any attached by other
            // subscribers, not just this controller's handlers.
            _iddDeviceFactory.CreateIddStatus().ClearEventListeners();
            _iddDeviceFactory.CreateCommandControlPoint().ClearEventListeners();
        }

        #endregion
    }
}
