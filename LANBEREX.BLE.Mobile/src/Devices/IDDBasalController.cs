/*
 * Runs the basal commands of an insulin delivery device over its command control point: reading a
 * basal profile template, writing one in chunks of up to three blocks, activating or deactivating
 * templates, and setting or cancelling a temporary basal rate. Each public command checks
 * IsBasalReady, subscribes to control point events, registers for indications, sends its request,
 * records the command and sets the shared CurrentAction to Pending. OnCommandControlPoint routes
 * each indication to a handler chosen by the request op code. That handler checks the command and
 * state, moves the state forward, raises IDDBasalEvent and calls ControllerReset, which detaches
 * the handlers. A multi-chunk write keeps its progress in _currentTemplate and calls
 * WriteBasalRateProgram again for each chunk until the device reports the end of the transaction.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices
{
    /// <summary>
    /// basal event.
    /// </summary>
    public class IDDBasalController : IDDController, IIDDBasalController
    {
        /// <summary>
        /// Command data cp.
        /// </summary>
        private IIDDCommandData _commandData;
        /// <summary>
        /// Command control point cp.
        /// </summary>
        private IIDDCommandControlPoint _commandControlPoint;
        /// <summary>
        /// Template of the current or most recent write. WriteBasalRateProgram moves its
        /// FirstTimeBlockIndex forward and sets IsDone as chunks are sent, so it works as the write
        /// cursor. Most basal events report it, including those of later activate and deactivate
        /// commands.
        /// </summary>
        private IDDTemplate _currentTemplate;
        /// <summary>
        /// Adjustment last sent by SetTemporaryBasalRate, kept so that OnCCPTemporaryBasalRate can
        /// store it after a successful response.
        /// </summary>
        private ITBRAdjustment _currentAdjustment;
        private readonly string TAG = "IDDBasalController";

        /// <summary>
        /// Initializes a new instance of the <see cref="T:LANBEREX.BLE.Mobile.Devices.IDDBasalController"/> class.
        /// </summary>
        /// <param name="controllerDocumentFactory">Controller document factory.</param>
        /// <param name="deviceFactory">Device factory.</param>
        /// <param name="iddDataService">Idd data service.</param>
        /// <param name="currentAction">Current action.</param>
        public IDDBasalController(IIDDControllerDocumentFactory controllerDocumentFactory, IIDDDeviceFactory deviceFactory, IIDDService iddDataService, IIDDControllerAction currentAction, LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging.IActivityLogService activityLogService) :
        base(controllerDocumentFactory, deviceFactory, iddDataService, currentAction, activityLogService)
        {
            // Both endpoints are created once per controller and reused by every command. Event
            // subscriptions are added per command and removed in ControllerReset.
            _commandControlPoint = deviceFactory.CreateCommandControlPoint();
            _commandData = deviceFactory.CreateCommandData();
        }

        /// <summary>
        /// Occurs when idd basal event.
        /// </summary>
        public event EventHandler<IDDEventArgsBase> IDDBasalEvent;
        /// <summary>
        /// Check the controller status.
        /// </summary>
        /// <value>The status of the controller.</value>
        public IDDControllerStatus IsBasalReady => _commandControlPoint != null ? IsControllerReady : IDDControllerStatus.ControllerNull;

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:LANBEREX.BLE.Mobile.Devices.IDDBasalController"/> is write active.
        /// Check if basal write is in progress.
        /// </summary>
        /// <value><c>true</c> if is write active; otherwise, <c>false</c>.</value>
        public bool IsBasalWriteActive => CurrentAction.Command == IDDCommand.WriteBasalRateProfileTemplate && IsActionStateActive;

        /// <summary>
        /// Controllers the reset.
        /// </summary>
        protected override void ControllerReset()
        {
            // The base reset runs first. The handlers are then detached, so indications that
            // arrive after a command ends no longer reach them, and the control point operation is
            // marked complete.
            base.ControllerReset();

            // Removing a delegate that was never added has no effect in C#, so this line is
            // harmless for commands that never subscribed to command data; only the read path
            // subscribes.
            _commandData.IDDCommandDataEvent -= OnIDDCommandData;
            _commandControlPoint.OnIDDCommandControlPointEvent -= OnCommandControlPoint;
            _commandControlPoint.SetOpToComplete();
        }

        /// <summary>
        /// Raises the basal error event.
        /// </summary>
        /// <param name="state">State.</param>
        private void OnBasalError(IDDCommandState state)
        {

            // The failure state is written to the shared action before the event is raised, so
            // subscribers see Error or CommandOutOfSync. The reset then ends the command. The
            // template sent is whatever is stored, which may come from an earlier command.
            BleLogger.Debug(TAG + " OnBasalError Invoke Event");
            CurrentAction.State = state;
            IDDBasalEvent?.Invoke(this, new IDDBasalEventArgs() { Action = CurrentAction, Template = _currentTemplate });
            ControllerReset();
        }

        /// <summary>
        /// Reads the basal program.
        /// </summary>
        /// <returns>The basal program.</returns>
        public IDDControllerStatus ReadBasalRateProgram()
        {
            BleLogger.Debug(TAG + " | ReadBasalRateProgram");
            // Any status other than Ready is returned unchanged and nothing is sent. One example
            // is ControllerNull when no control point exists.
            var result = IsBasalReady;
            if (result == IDDControllerStatus.Ready)
            {
                BleLogger.Debug(TAG + " | Basal Ready");
                // The handler is attached before the request goes out, so a response that arrives
                // right after sending is still handled.
                _commandControlPoint.OnIDDCommandControlPointEvent += OnCommandControlPoint;
                _commandControlPoint.RegisterForIndications();

                _commandControlPoint.ReadBasalRateProfileTemplate();

                // The command is recorded after sending. OnCCPReadBasalRateProfileTemplate
                // compares every response against it.
                SetControllerCommand(IDDCommand.ReadBasalRateProfileTemplate);

                // Pending means the request is out and no response has arrived yet; the read
                // handler moves it to Started.
                CurrentAction.State = IDDCommandState.Pending;
                result = IDDControllerStatus.Success;
            }
            return result;
        }

        /// <summary>
        /// Writes the basal program.
        /// </summary>
        /// <returns>The basal program.</returns>
        /// <param name="program">Program.</param>
        public IDDControllerStatus WriteBasalRateProgram(IDDTemplate program)
        {
            BleLogger.Debug(TAG + " | WriteBasalRateProgram");
            var result = IsBasalReady;
            // A second call is accepted while this controller's own write is active, even if
            // IsBasalReady is not Ready. This is how OnWriteBasalRateProfileTemplateOnGoing sends
            // the next chunk.
            if (result == IDDControllerStatus.Ready || IsBasalWriteActive)
            {
                BleLogger.Debug(TAG + " | Basal Ready");
                // Follow-up chunks skip subscribing, so the handler is attached once per write
                // rather than once per chunk.
                if (!IsBasalWriteActive)
                {
                    _commandControlPoint.OnIDDCommandControlPointEvent += OnCommandControlPoint;
                    _commandControlPoint.RegisterForIndications();
                }

                _currentTemplate = program;

                // FirstTimeBlockIndex is 1-based, so subtracting one gives the list offset of the
                // first block not yet sent.
                var offset = _currentTemplate.FirstTimeBlockIndex - 1;
                int blockCount = _currentTemplate.NumberOfBlocks - offset;
                // Each request carries at most three blocks. Example with 7 blocks starting at
                // index 1: offset 0 sends blocks 0–2 and the index moves to 4; offset 3 sends
                // blocks 3–5 and the index moves to 7; offset 6 leaves 1 block, so IsDone is set
                // and block 6 is sent.
                if (blockCount > 3) { blockCount = 3; } else { _currentTemplate.IsDone = true; }

                // The chunk template carries the same Id, the current start index, the IsDone flag
                // and only the sliced blocks. GetRange throws if offset plus count runs past the
                // list.
                IDDTemplate template = new IDDTemplate(_currentTemplate.Id)
                {
                    FirstTimeBlockIndex = _currentTemplate.FirstTimeBlockIndex,
                    IsDone = _currentTemplate.IsDone,
                    Blocks = _currentTemplate.Blocks.GetRange(offset, blockCount)
                };

                // On false nothing is advanced and Busy is returned, so the cursor stays on the
                // same chunk.
                if (_commandControlPoint.WriteBasalRateProfileTemplate(template))
                {
                    // The cursor moves only after an accepted send, and only while more chunks
                    // remain; after the final chunk the index is left where it was.
                    if (!_currentTemplate.IsDone){ _currentTemplate.FirstTimeBlockIndex += ((byte)blockCount); }

                    // The command is recorded again for every chunk, so CurrentAction.Command
                    // stays WriteBasalRateProfileTemplate for the whole transaction.
                    SetControllerCommand(IDDCommand.WriteBasalRateProfileTemplate);

                    // Every chunk resets the state to Pending. As a result, each chunk's response
                    // takes the Pending branch of OnCCPWriteBasalRateProfileTemplate and raises a
                    // Started event.
                    CurrentAction.State = IDDCommandState.Pending;
                    result = IDDControllerStatus.Success;
                }
                else
                {
                    BleLogger.Debug(TAG + " | WriteBasalRateProgram Busy");
                    result = IDDControllerStatus.Busy;
                }
            }
            else { BleLogger.Debug(TAG + " | WriteBasalRateProgram Not Ready"); }
            return result;
        }

        /// <summary>
        /// Activates the basal rate program.
        /// </summary>
        /// <returns>The basal rate program.</returns>
        public IDDControllerStatus ActivateBasalRateProgram()
        {
            BleLogger.Debug(TAG + " | ActivateBasalRateProgram");
            var result = IsBasalReady;
            if (result == IDDControllerStatus.Ready)
            {
                BleLogger.Debug(TAG + " | Basal Ready");
                _commandControlPoint.OnIDDCommandControlPointEvent += OnCommandControlPoint;
                _commandControlPoint.RegisterForIndications();

                // The activation request carries no template. The completion event later reports
                // whatever template is stored in _currentTemplate.
                _commandControlPoint.ActivateProfileTemplates();

                SetControllerCommand(IDDCommand.ActivateBasalProfileTemplate);

                CurrentAction.State = IDDCommandState.Pending;
                result = IDDControllerStatus.Success;
            }
            else
            {
                BleLogger.Debug(TAG + " | ActivateBasalRateProgram Not Ready");
            }
            return result;
        }

        /// <summary>
        /// Deactivates the basal rate program.
        /// </summary>
        /// <returns>The basal rate program.</returns>
        public IDDControllerStatus DeactivateBasal()
        {
            BleLogger.Debug(TAG + " | DeactivateBasal");
            var result = IsBasalReady;
            if (result == IDDControllerStatus.Ready)
            {
                BleLogger.Debug(TAG + " | Basal Ready");
                _commandControlPoint.OnIDDCommandControlPointEvent += OnCommandControlPoint;
                _commandControlPoint.RegisterForIndications();

                // OnCCPDeactivateProfileTemplate matches the response by the echoed op code and
                // the response code in its operand.
                _commandControlPoint.WriteDeactivateBasal();

                SetControllerCommand(IDDCommand.DeactivateBasalTemplates);

                CurrentAction.State = IDDCommandState.Pending;
                result = IDDControllerStatus.Success;
            }
            else
            {
                BleLogger.Debug(TAG + " | DeactivateBasal Not Ready");
            }
            return result;
        }

        /// <summary>
        /// The config selects the delivery context, the value type and the override flag.
        /// GetAdjustment passes value and duration through unchanged.
        /// </summary>
        public IDDControllerStatus SetTemporaryBasalRate(IIDDTemporaryBasalConfig config, ushort value, ushort duration)
        {
            BleLogger.Debug(TAG + " | SetTemporaryBasalRate");
            IDDControllerStatus result = IsBasalReady;
            if (result == IDDControllerStatus.Ready)
            {
                BleLogger.Debug(TAG + " | Basal Ready");
                _commandControlPoint.OnIDDCommandControlPointEvent += OnCommandControlPoint;
                _commandControlPoint.RegisterForIndications();

                // The adjustment is stored before sending so the success path can store exactly
                // what was sent.
                _currentAdjustment = GetAdjustment(config, value, duration);

                // On refusal Busy is returned; the command and state are left as they were.
                if (_commandControlPoint.WriteSetTBRAdjustment(_currentAdjustment))
                {
                    SetControllerCommand(IDDCommand.SetTBRAdjustment);

                    CurrentAction.State = IDDCommandState.Pending;
                    result = IDDControllerStatus.Success;
                }
                else
                {
                    result = IDDControllerStatus.Busy;
                }
            }
            else
            {
                BleLogger.Debug(TAG + " | SetTemporaryBasalRate Not Ready");
            }
            return result;

        }

        /// <summary>
        /// The cancel request carries no parameters. Its response reaches the same
        /// OnCCPTemporaryBasalRate handler as a set.
        /// </summary>
        public IDDControllerStatus CancelTemporaryBasalRate()
        {
            BleLogger.Debug(TAG + " | CancelTemporaryBasalRate");
            IDDControllerStatus result = IsBasalReady;
            if (result == IDDControllerStatus.Ready)
            {
                BleLogger.Debug(TAG + " | Basal Ready");
                _commandControlPoint.OnIDDCommandControlPointEvent += OnCommandControlPoint;
                _commandControlPoint.RegisterForIndications();

                if (_commandControlPoint.WriteCancelTBRAdjustment())
                {
                    SetControllerCommand(IDDCommand.CancelTBRAdjustment);

                    CurrentAction.State = IDDCommandState.Pending;
                    result = IDDControllerStatus.Success;
                }
                else
                {
                    result = IDDControllerStatus.Busy;
                }
            }
            else
            {
                BleLogger.Debug(TAG + " | CancelTemporaryBasalRate Not Ready");
            }
            return result;
        }

        private TBRAdjustment GetAdjustment(IIDDTemporaryBasalConfig config, ushort value, ushort duration)
        {
            // A new adjustment is built on every call, so only the bits ORed in below are added to
            // whatever flags a new TBRAdjustment starts with.
            TBRAdjustment adjustment = new TBRAdjustment();

            adjustment.Flags |= 0b00000010; //Duration always present
            // Only the ClosedLoopCGM source maps to the ArtificialPancreasController context;
            // every other source maps to RemoteControl.
            if (config.Source == IDDBasalSetSource.ClosedLoopCGM)
            {
                adjustment.Context = BasalDeliveryContext.ArtificialPancreasController;
            }
            else
            {
                adjustment.Context = BasalDeliveryContext.RemoteControl;
            }

            // Percentage maps to Relative; every other value type maps to Absolute.
            if (config.ValueType == IDDBasalValueType.Percentage)
            {
                adjustment.ValueType = TBRValueType.Relative;
            }
            else
            {
                adjustment.ValueType = TBRValueType.Absolute;
            }

            if (config.OverrideCurrentTBR)
            {
                // This flag bit is set only when the config asks to override a temporary rate that
                // is already running.
                adjustment.Flags |= 0b00000100;
            }

            // Value and duration are copied as given, with no range check or unit conversion here.
            adjustment.Value = value;
            adjustment.Duration = duration;

            return adjustment;
        }


        /// <summary>
        /// Raises the command control point read basal rate program event.
        /// </summary>
        /// <param name="opCode">Op code.</param>
        /// <param name="operand">Operand.</param>
        private void OnCCPReadBasalRateProfileTemplate(CCPOpCode opCode, byte[] operand)
        {
            // A response for any other command in flight ends that command as CommandOutOfSync.
            if (CurrentAction.Command == IDDCommand.ReadBasalRateProfileTemplate)
            {
                BleLogger.Debug($"{TAG} | OnCCPReadBasalRateProfileTemplate | {CurrentAction.Command}");
                CurrentAction.OpCode = opCode;
                // A plain ResponseCode counts as failure without looking at the operand, because
                // success for this command arrives as the dedicated response op code.
                if (CurrentAction.OpCode == CCPOpCode.ResponseCode)
                {
                    OnBasalError(IDDCommandState.Error);
                }
                else if (CurrentAction.OpCode == CCPOpCode.GetTemplateStatusAndDetailsRsp)
                {
                    // Only a Pending action can start. A repeated response after Started is
                    // treated as out of sync.
                    if (CurrentAction.State == IDDCommandState.Pending)
                    {
                        BleLogger.Debug($"{TAG} OnCCPReadBasalRateProfileTemplate Started Success: {CurrentAction.OpCode}");
                        CurrentAction.State = IDDCommandState.Started;
                        // Data notifications are enabled only after the device accepts the read.
                        // OnIDDCommandData takes no action on read data.
                        _commandData.IDDCommandDataEvent += OnIDDCommandData;
                        _commandData.RegisterForNotifications();
                    }
                    else
                    {
                        BleLogger.Debug($"{TAG} State Mismatch Error ReadBasalRateProfileTemplate: {CurrentAction.OpCode} Status: {CurrentAction.State}");
                        OnBasalError(IDDCommandState.CommandOutOfSync);
                    }
                }
                else
                {
                    // Any other op code is logged and ignored, and the state is left unchanged.
                    BleLogger.Debug($"{TAG} ReadBasalRateProfileTemplate: {CurrentAction.OpCode}");
                }
            }
            else
            {
                BleLogger.Debug($"{TAG} Command Mismatch Error ReadBasalRateProfileTemplate: {CurrentAction.OpCode} Status: {CurrentAction.State}");
                OnBasalError(IDDCommandState.CommandOutOfSync);
            }
        }

        /// <summary>
        /// Raises the command control point write basal rate program event.
        /// </summary>
        /// <param name="opCode">Op code.</param>
        /// <param name="operand">Operand.</param>
        private void OnCCPWriteBasalRateProfileTemplate(CCPOpCode opCode, byte[] operand)
        {
            if (CurrentAction.Command == IDDCommand.WriteBasalRateProfileTemplate)
            {
                BleLogger.Debug($"{TAG} | OnCCPWriteBasalRateProfileTemplate | {CurrentAction.Command}");
                CurrentAction.OpCode = opCode;
                // As for reads, a bare ResponseCode is treated as an error and ends the write.
                if (CurrentAction.OpCode == CCPOpCode.ResponseCode)
                {
                    OnBasalError(IDDCommandState.Error);
                }
                else if (CurrentAction.OpCode == CCPOpCode.WriteBasalRateProfileTemplateRsp)
                {
                    // Pending here means the chunk just sent was acknowledged. The state goes to
                    // Started, and OnWriteBasalRateProfileTemplateStarted raises the event and
                    // continues.
                    if (CurrentAction.State == IDDCommandState.Pending)
                    {
                        BleLogger.Debug($"{TAG} OnCCPWriteBasalRateProfileTemplate Started Success: {CurrentAction.OpCode}");
                        //not the most consistent way to do this, currently pending after CCP exchange, but still before notifications, started after notifications
                        CurrentAction.State = IDDCommandState.Started;
                        OnWriteBasalRateProfileTemplateStarted(opCode, operand);
                    }
                    else if (CurrentAction.State == IDDCommandState.OnGoing)
                    {
                        // OnGoing is seen here only when no new chunk reset the state to Pending.
                        // One case is after WriteBasalRateProgram returned Busy, which leaves the
                        // state at OnGoing.
                        OnWriteBasalRateProfileTemplateOnGoing(new IDDBasalWriteResponse(opCode, operand));
                    }
                    else
                    {
                        BleLogger.Debug($"{TAG} State Mismatch Error WriteBasalRateProfileTemplate: {CurrentAction.OpCode} Status: {CurrentAction.State}");
                        OnBasalError(IDDCommandState.CommandOutOfSync);
                    }
                }
                else
                {
                    BleLogger.Debug($"{TAG} WriteBasalRateProfileTemplate: {CurrentAction.OpCode}");
                }
            }
            else
            {
                BleLogger.Debug($"{TAG} Command Mismatch Error WriteBasalRateProfileTemplate: {CurrentAction.OpCode} Status: {CurrentAction.State}");
                OnBasalError(IDDCommandState.CommandOutOfSync);
            }
        }

        private void OnWriteBasalRateProfileTemplateStarted(CCPOpCode opCode, byte[] operand)
        {
            BleLogger.Debug($"{TAG} | OnWriteBasalRateProfileTemplateStarted | {CurrentAction.Command}");
            // Called only from the Pending branch above, so both checks pass there. The event is
            // raised while the state is still Started, and only then is it moved to OnGoing.
            if (CurrentAction.Command == IDDCommand.WriteBasalRateProfileTemplate)
            {
                if (CurrentAction.State == IDDCommandState.Started)
                {
                    BleLogger.Debug($"{TAG} | OnWriteBasalRateProfileTemplateStarted success | {CurrentAction.Command}");
                    IDDBasalEvent?.Invoke(this, new IDDBasalEventArgs() { Action = CurrentAction, Template = _currentTemplate });
                    CurrentAction.State = IDDCommandState.OnGoing;
                }
                // This is a separate if, not an else: the state was just set to OnGoing, so the
                // write continues in the same call.
                if (CurrentAction.State == IDDCommandState.OnGoing)
                {
                    OnWriteBasalRateProfileTemplateOnGoing(new IDDBasalWriteResponse(opCode, operand));
                }
            }
        }

        private async void OnCCPTemporaryBasalRate(CCPOpCode opCode, byte[] operand)
        {
            BleLogger.Debug($"{TAG} | OnCCPTemporaryBasalRate | {CurrentAction.Command}");
            // The operand of a response holds the request op code in its first two bytes, read by
            // BitConverter in host byte order, and the response code in the third. The handler
            // needs at least three bytes.
            CCPOpCode responseInOpCode = (CCPOpCode)BitConverter.ToUInt16(operand, 0);
            CCPResponseCode rspCode = (CCPResponseCode)operand[2];
            BleLogger.Debug($"OnStopAlarmOrDeactivateCCP: {responseInOpCode}");

            // Only set or cancel echoes are accepted, and the check uses the echoed op code rather
            // than CurrentAction.Command. Any other echo ends the command as CommandOutOfSync.
            if ((responseInOpCode == CCPOpCode.SetTbrAdjustment || responseInOpCode == CCPOpCode.CancelTbrAdjustment))
            {
                CurrentAction.OpCode = opCode;
                if (CurrentAction.OpCode == CCPOpCode.ResponseCode)
                {
                    if (rspCode == CCPResponseCode.Success)
                    {
                        // The state is set and the event is raised before anything is stored. Only
                        // a successful set stores the adjustment; a cancel stores nothing here.
                        CurrentAction.State = IDDCommandState.Complete;
                        IDDBasalEvent?.Invoke(this, new IDDBasalEventArgs() { Action = CurrentAction });

                        if (CurrentAction.Command == IDDCommand.SetTBRAdjustment)
                        {
                            // The save is awaited, so ControllerReset runs only after it finishes.
                            await _iddDataService.SaveActiveTemporaryBasal(_currentAdjustment);
                        }

                        ControllerReset();
                    }
                    else
                    {
                        // The device answered with a response code other than Success.
                        OnBasalError(IDDCommandState.Error);
                    }
                }
                else
                {
                    // Any op code other than ResponseCode fails the temporary basal command.
                    OnBasalError(IDDCommandState.Error);
                }
            }
            else
            {
                OnBasalError(IDDCommandState.CommandOutOfSync);
            }
        }

        /// <summary>
        /// Continues or completes an ongoing basal template write.
        /// </summary>
        /// <param name="response"></param>
        private async void OnWriteBasalRateProfileTemplateOnGoing(IDDBasalWriteResponse response)
        {
            BleLogger.Debug($"{TAG} | OnWriteBasalRateProfileTemplateOnGoing | {response.OpCode}");
            if (CurrentAction.Command == IDDCommand.WriteBasalRateProfileTemplate && CurrentAction.State == IDDCommandState.OnGoing)
            {
                // While the parsed response does not report the end of the transaction, the next
                // chunk is sent from the stored cursor. The status returned by
                // WriteBasalRateProgram is not used.
                if (!response.EndTransaction)
                {
                    BleLogger.Debug(TAG + " | OnWriteBasalRateProfileTemplateOnGoing | Still On-Going");
                    WriteBasalRateProgram(_currentTemplate);
                }
                else
                {
                    // Complete is set before storing, so the completion event carries the Complete
                    // state.
                    CurrentAction.State = IDDCommandState.Complete;
                    await OnWriteBasalRateProfileTemplateComplete();
                }
            }
        }

        

        /// <summary>
        /// Called when the basal template write has completed; marks the template active.
        /// </summary>
        private async System.Threading.Tasks.Task OnWriteBasalRateProfileTemplateComplete()
        {
            BleLogger.Debug(TAG + " | OnWriteBasalRateProfileTemplateOnGoing | Complete");
            try
            {
                // The event args wrap the shared action and the template. They are raised only
                // after both the data service and the controller document have recorded the
                // template as active.
                IDDBasalEventArgs basalEvent = new IDDBasalEventArgs() { Action = CurrentAction, Template = _currentTemplate };
                // If either save throws, the catch only logs. The event and ControllerReset are
                // skipped, leaving the action Complete and the handlers attached.
                await _iddDataService.UpdateBasalTemplateActiveStatus(_currentTemplate,true);
                ControllerDoc.SaveHasActiveBasal(true);
                IDDBasalEvent?.Invoke(this, basalEvent);
                ControllerReset();
            }
            catch (Exception e)
            {
                BleLogger.Debug(TAG + " | OnWriteBasalRateProfileTemplateOnGoing | Exception! " + e.Message);
            }
                  
        }


        private void OnCCPActivateProfileTemplate(CCPOpCode opCode, byte[] operand)
        {
            // Activation has no Started stage: one accepted response moves it straight from
            // Pending to Complete.
            if (CurrentAction.Command == IDDCommand.ActivateBasalProfileTemplate)
            {
                CurrentAction.OpCode = opCode;
                // A bare ResponseCode is treated as a rejection of the activation.
                if (CurrentAction.OpCode == CCPOpCode.ResponseCode)
                {
                    OnBasalError(IDDCommandState.Error);
                }
                else if (CurrentAction.OpCode == CCPOpCode.ActivateProfileTemplatesRsp)
                {
                    if (CurrentAction.State == IDDCommandState.Pending)
                    {
                        BleLogger.Debug($"{TAG} OnCCPActivateProfileTemplate Complete Success: {CurrentAction.OpCode}");
                        CurrentAction.State = IDDCommandState.Complete;
                        IDDBasalEventArgs basalEvent = new IDDBasalEventArgs() { Action = CurrentAction, Template = _currentTemplate };
                        IDDBasalEvent?.Invoke(this, basalEvent);
                        // The reset follows the event, so subscribers see the action before the
                        // handlers are detached.
                        ControllerReset();
                    }
                    else
                    {
                        BleLogger.Debug($"{TAG} State Mismatch Error OnCCPActivateProfileTemplate: {CurrentAction.OpCode} Status: {CurrentAction.State}");
                        OnBasalError(IDDCommandState.CommandOutOfSync);
                    }
                }
                else
                {
                    // Any other op code is logged and ignored without changing state.
                    BleLogger.Debug($"{TAG} OnCCPActivateProfileTemplate: {CurrentAction.OpCode}");
                }
            }
            else
            {
                BleLogger.Debug($"{TAG} Command Mismatch Error OnCCPActivateProfileTemplate: {CurrentAction.OpCode} Status: {CurrentAction.State}");
                OnBasalError(IDDCommandState.CommandOutOfSync);
            }
        }


        private void OnCCPDeactivateProfileTemplate(CCPOpCode opCode, byte[] operand)
        {
            if (CurrentAction.Command == IDDCommand.DeactivateBasalTemplates)
            {
                CurrentAction.OpCode = opCode;
                // The echoed request op code is read before the checks below. This is the same
                // two-byte layout used by the temporary basal handler.
                var responseInOpCode = (CCPOpCode)BitConverter.ToUInt16(operand, 0);
                // Both must hold: the op code is ResponseCode and the echo names DeactivateBasal.
                // Anything else is treated as out of sync.
                if (CurrentAction.OpCode == CCPOpCode.ResponseCode && responseInOpCode == CCPOpCode.DeactivateBasal)
                {

                    // The third operand byte is the device's response code, compared with Success
                    // as an integer.
                    if (operand[2] == (int)CCPResponseCode.Success)
                    {
                        // A success that arrives when the action is not Pending is treated as an
                        // error, not as out of sync.
                        if (CurrentAction.State == IDDCommandState.Pending)
                        {
                            BleLogger.Debug($"{TAG} OnCCPDeactivateProfileTemplate Complete Success: {CurrentAction.OpCode}");
                            CurrentAction.State = IDDCommandState.Complete;
                            IDDBasalEventArgs basalEvent = new IDDBasalEventArgs() { Action = CurrentAction, Template = _currentTemplate };
                            // The stored template's active mark and the document's active-basal
                            // flag are both cleared before the event is raised.
                            _iddDataService.UpdateBasalTemplateActiveStatus(_currentTemplate,false);
                            ControllerDoc.SaveHasActiveBasal(false);
                            IDDBasalEvent?.Invoke(this, basalEvent);
                            ControllerReset();
                        }
                        else
                        {
                            OnBasalError(IDDCommandState.Error);
                        }
                    }
                    else
                    {
                        // The device reported a code other than Success for the deactivation.
                        OnBasalError(IDDCommandState.Error);
                    }

                }
                else
                {
                    BleLogger.Debug($"{TAG} State Mismatch Error OnCCPDeactivateProfileTemplate: {CurrentAction.OpCode} Status: {CurrentAction.State}");
                    OnBasalError(IDDCommandState.CommandOutOfSync);
                }
            }
            else
            {
                BleLogger.Debug($"{TAG} Command Mismatch Error OnCCPDeactivateProfileTemplate: {CurrentAction.OpCode} Status: {CurrentAction.State}");
                OnBasalError(IDDCommandState.CommandOutOfSync);
            }
        }

        /// <summary>
        /// Raises the command control point event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void OnCommandControlPoint(object sender, IDDControlPointEventArgs<CCPOpCode> eventArgs)
        {
            // The switch uses eventArgs.Command, the request op code the indication belongs to.
            // Each handler receives the op code and operand of the data that arrived. Reads are
            // answered under GetTemplateStatusAndDetails, and set and cancel share one handler.
            switch (eventArgs.Command)
            {
                case CCPOpCode.WriteBasalRateProfileTemplate:
                    OnCCPWriteBasalRateProfileTemplate((CCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
                    break;
                case CCPOpCode.GetTemplateStatusAndDetails:
                    OnCCPReadBasalRateProfileTemplate((CCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
                    break;
                case CCPOpCode.ActivateProfileTemplates:
                    OnCCPActivateProfileTemplate((CCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
                    break;
                case CCPOpCode.DeactivateBasal:
                    OnCCPDeactivateProfileTemplate((CCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
                    break;
                case CCPOpCode.SetTbrAdjustment:
                    OnCCPTemporaryBasalRate((CCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
                    break;
                case CCPOpCode.CancelTbrAdjustment:
                    OnCCPTemporaryBasalRate((CCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
                    break;
                // This op code is dropped without the log line the default branch writes.
                case CCPOpCode.ReadBasalRateProfileTemplate:
                    break;
                default:
                    // Indications for commands outside this controller are only logged.
                    BleLogger.Debug($"{TAG} OnCommandControlPoint | Not interested:{eventArgs.Data.OpCode}");
                    break;
            }
        }

        /// <summary>
        /// Raises the idd command data event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void OnIDDCommandData(object sender, IDDControlPointEventArgs<CCPOpCode> eventArgs)
        {
            BleLogger.Debug(TAG + " OnIDDCommandData");
            // Routing here uses the command in flight, not the op code of the data, so only writes
            // reach a handler.
            switch (CurrentAction.Command)
            {
                case IDDCommand.WriteBasalRateProfileTemplate:
                    OnWriteBasalTemplateCommandData(eventArgs);
                    break;
                case IDDCommand.ReadBasalRateProfileTemplate:
                // Read data is accepted and dropped without logging.
                case IDDCommand.GetBasalTemplateDetails:
                    break;
                default:
                    {
                        BleLogger.Debug($"{TAG} OnIDDCommandData Not interested: {eventArgs.Command}");
                        break;
                    }
            }
        }

        private void OnWriteBasalTemplateCommandData(IDDControlPointEventArgs<CCPOpCode> eventArgs)
        {
            BleLogger.Debug(TAG + " OnWriteBasalTemplateCommandData");
            // Reached only from the write case of OnIDDCommandData, where the command already
            // matches, so nothing further is done with the data.
            if (CurrentAction.Command != IDDCommand.WriteBasalRateProfileTemplate)
            {
                BleLogger.Debug($"{TAG} Command Mismatch Error OnWriteBasalTemplateCommandData: {CurrentAction.OpCode} Status: {CurrentAction.State}");
                OnBasalError(IDDCommandState.CommandOutOfSync);
            }
        }
    }
}
