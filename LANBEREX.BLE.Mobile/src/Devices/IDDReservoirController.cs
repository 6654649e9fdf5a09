/*
 * Sets the initial reservoir fill level on the device and exposes debug back-door fill commands,
 * both through a command control point. SetReservoirFillLevel subscribes to control point events,
 * writes the scaled fill level, and marks the action Pending with the requested capacity. The
 * matching response is then parsed to either mark the reservoir filled and raise
 * IDDReservoirEvent, or record an error. Both outcomes unsubscribe and reset the controller. A
 * static back-door flag, set by the debug command, makes the error path return before changing
 * state or raising events.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Internal;
using System;

namespace LANBEREX.BLE.Mobile.Devices
{
	public class IDDReservoirController : IDDController, IIDDReservoirController
    {
        private IIDDCommandControlPoint _commandControlPoint;
        /// <summary>
        /// Static, so setting it from any instance affects error handling in every instance.
        /// </summary>
        private static bool _backDoorTestEnabled;

        public bool IsFilled { get; private set; }
        public float Capacity { get; private set; }

        public static double EstimatedRemaining { get; set; }

        public event EventHandler<IDDEventArgsBase> IDDReservoirEvent;


        /// <summary>
        /// Reports ControllerNull for a missing control point, otherwise Ready or Disconnected from
        /// the base paired-and-connected check; it does not consult IsControllerReady.
        /// </summary>
        public IDDControllerStatus IsReservoirControllerReady
        {
            get
            {
                if (_commandControlPoint != null)
                {
                    return  IsControllerPairedConnected ?
                            IDDControllerStatus.Ready :
                            IDDControllerStatus.Disconnected;
                }
                else
                {
                    return IDDControllerStatus.ControllerNull;
                }
            }
        }

        public IDDReservoirController(IIDDControllerDocumentFactory controllerDocumentFactory,
            IIDDDeviceFactory deviceFactory,
            IIDDService iddDataService,
            IIDDControllerAction action, IActivityLogService activityLogService)
            : base(controllerDocumentFactory,
                  deviceFactory,
                  iddDataService,
                  action,
                  activityLogService)
        {
            _commandControlPoint = deviceFactory.CreateCommandControlPoint();
        }

        /// <summary>
        /// Returns right after logging while back-door mode is on, leaving the action, events and
        /// subscriptions untouched.
        /// </summary>
        private void OnReservoirError(IDDCommandState state)
        {
            BleLogger.Debug("OnReservoirError Invoke Event");
            if (_backDoorTestEnabled)
                return;
            CurrentAction.State = state;

            IDDReservoirEvent?.Invoke(this, new IDDReservoirStatusEventArgs
            {
                Action = CurrentAction
            });
            ControllerReset();
        }

        /// <summary>
        /// Returns Invalid when units exceed _defaultCapcity, when the reservoir is already filled,
        /// or when units is NaN, because the comparison is then false.
        /// </summary>
        public IDDControllerStatus SetReservoirFillLevel(float units)
        {
            IDDControllerStatus rtnVal;

            if (units <= _defaultCapcity && !IsFilled)
            {
                rtnVal = IsReservoirControllerReady;
                if (rtnVal == IDDControllerStatus.Ready)
                {
                    _commandControlPoint.OnIDDCommandControlPointEvent += OnCommandControlPoint;
                    _commandControlPoint.RegisterForIndications();

                    // Units are scaled by the base _multiplier and truncated to ushort. The
                    // command is set only after the write succeeds, so responses are matched only
                    // once the action is recorded.
                    if (_commandControlPoint.WriteSetInitialReservoirFillLevel((ushort)(units * _multiplier)))
                    {
                        SetControllerCommand(IDDCommand.SetInitialFillLevel);
                        CurrentAction.State = IDDCommandState.Pending;
                        // Capacity is recorded before the device confirms and is cleared to 0 if
                        // the response reports failure.
                        Capacity = units;
                        rtnVal = IDDControllerStatus.Success;
                    }
                    else
                    {
                        rtnVal = IDDControllerStatus.Busy;
                    }
                }
            }
            else
            {
                rtnVal = IDDControllerStatus.Invalid;
            }
            BleLogger.Debug($"SetReservoirFillLevel: {units} {rtnVal}");
            return rtnVal;
        }

        /// <summary>
        /// With ignoreIndications set, the handler is attached but indications are not registered.
        /// Back-door mode is switched on regardless of whether the write succeeds.
        /// </summary>
        public IDDControllerStatus SetBackdoorFillCommand(IDDFillDebugCommands command, bool ignoreIndications = false)
        {
            BleLogger.Debug($"SetBackdoorFillCommand: {command}");

            var rtnVal = IsReservoirControllerReady;

            if (rtnVal == IDDControllerStatus.Ready)
            {
                _commandControlPoint.OnIDDCommandControlPointEvent += OnCommandControlPoint;
                if (!ignoreIndications)
                {
                    _commandControlPoint.RegisterForIndications();
                }
                _commandControlPoint.WriteBackdoorFillCommand(command);
                _backDoorTestEnabled = true;
                rtnVal = IDDControllerStatus.Success;
            }
            return rtnVal;
        }

        /// <summary>
        /// Only a SetInitialReservoirFillLevel response during a SetInitialFillLevel command is
        /// handled; all other control point events are ignored.
        /// </summary>
        void OnCommandControlPoint(object sender, IDDControlPointEventArgs<CCPOpCode> eventArgs)
        {
            if (CurrentAction.Command == IDDCommand.SetInitialFillLevel 
                && eventArgs.Command == CCPOpCode.SetInitialReservoirFillLevel)
            {
                OnCCPSetInitialReservoirFillLevel((CCPOpCode)eventArgs.Data.OpCode, eventArgs.Data.Operand);
            }
        }

        /// <summary>
        /// The operand is read as a UInt16 from bytes 0–1 and a response code from byte 2, so an
        /// operand shorter than three bytes throws. A first value other than 4747, or an opcode
        /// other than ResponseCode, is treated as out of sync.
        /// </summary>
        private void OnCCPSetInitialReservoirFillLevel(CCPOpCode opCode, byte[] operand)
        {
            BleLogger.Debug($" OnCCPSetInitialReservoirFillLevel: {CurrentAction.OpCode} Status: {CurrentAction.State}");

            var version = BitConverter.ToUInt16(operand, 0);
            var ccpResponseCode = (CCPResponseCode)operand[2];

            if (version == 4747)
            {
                CurrentAction.OpCode = opCode;
                if (CurrentAction.OpCode == CCPOpCode.ResponseCode)
                {
                    if (ccpResponseCode == CCPResponseCode.Success)
                    {
                        OnSetInitialReservoirFillLevelComplete();
                    }
                    else {
                        Capacity = 0;
                        OnReservoirError(IDDCommandState.Error);
                    }
                }
                else
                {
                    // error outof sync
                    OnReservoirError(IDDCommandState.CommandOutOfSync);
                }
            }
            else
            {
                // error outof sync
                OnReservoirError(IDDCommandState.CommandOutOfSync);
            }
        }

        /// <summary>
        /// The event's Remaining is Capacity truncated to ushort, for example 150.7 becomes 150. An
        /// exception from an event subscriber is caught and logged, which skips ResetController.
        /// </summary>
        private void OnSetInitialReservoirFillLevelComplete()
        {
            BleLogger.Debug(" OnSetInitialReservoirFillLevelComplete");

            try
            {
                IsFilled = true;

                CurrentAction.State = IDDCommandState.Complete;

                var evArgs = new IDDReservoirStatusEventArgs
                {
                    Action = CurrentAction,
                    Remaining = (ushort)Capacity
                };

                IDDReservoirEvent?.Invoke(this, evArgs);
                ResetController();
            }
            catch (Exception ex)
            {
                BleLogger.Debug("OnSetInitialReservoirFillLevelComplete | Exception! " + ex.Message);
            }
        }

        /// <summary>
        /// Unsubscribes before marking the control point operation complete and running the base
        /// reset; it does not deregister indications.
        /// </summary>
        private void ResetController()
        {
            _commandControlPoint.OnIDDCommandControlPointEvent -= OnCommandControlPoint;
            _commandControlPoint.SetOpToComplete();
            base.ControllerReset();
        }


    }
}
