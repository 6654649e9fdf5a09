/*
 * Drives insulin priming on the device by writing start and stop commands to a command control
 * point and following the device's operational state through status indications. StartPriming
 * subscribes to control point and status events and registers for indications. Status updates are
 * then routed by the current command to the start or stop handler, which move the shared current
 * action through Pending, OnGoing and Complete or Error and raise IDDPrimingEvent. Completion or
 * stop calls ControllerReset, which unsubscribes and deregisters both sources. Priming success is
 * persisted through the controller document.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;


namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDPrimeController : IDDController, IIDDPrimeController
    {
        private IIDDStatus _status;
        private IIDDCommandControlPoint _commandControlPoint;

        private bool _isPrimed;

        public event EventHandler<IDDEventArgsBase> IDDPrimingEvent;


        /// <summary>
        /// Each assignment, including a repeated false, is written through
        /// ControllerDoc.SaveIsPrimed, so the stored flag follows the in-memory one.
        /// </summary>
        public bool IsPrimed
        {
            get => _isPrimed;
            private set
            {
                _isPrimed = value;
                ControllerDoc.SaveIsPrimed(_isPrimed);
            }
        }

        private readonly string TAG = "IDDPrimeController";
        /// <summary>
        /// Priming amount in device units before scaling by the base _multiplier when written.
        /// </summary>
        private readonly ushort _primingDefaultUinits = 1;


        
        public IDDPrimeController(IIDDControllerDocumentFactory controllerDocumentFactory,
            IIDDDeviceFactory deviceFactory,
            IIDDService iddDataService,
            IIDDControllerAction action, IActivityLogService activityLogService)
            : base(controllerDocumentFactory, 
                  deviceFactory,
                  iddDataService,
                  action,
                  activityLogService)
        {
            // Both device objects are created once per controller and reused across priming runs;
            // either may be null, which IsPrimingReady reports as ControllerNull.
            _commandControlPoint = deviceFactory.CreateCommandControlPoint();
            _status = deviceFactory.CreateIddStatus();
        }
        /// <summary>
        /// Checks the two device objects first, so a null one yields ControllerNull without
        /// consulting the base readiness check.
        /// </summary>
        public IDDControllerStatus IsPrimingReady
        {
            get
            {
                IDDControllerStatus rtnVal;

                if(_commandControlPoint != null && _status != null)
                {
                    rtnVal = IsControllerReady;
                }
                else 
                {
                    rtnVal = IDDControllerStatus.ControllerNull;
                }
                return rtnVal;
            }
        }
        /// <summary>
        /// True only while a StartPriming command is Pending (written, not yet confirmed) or
        /// OnGoing (device reported Priming).
        /// </summary>
        public bool IsPrimingActive
        {
            get => (CurrentAction.Command == IDDCommand.StartPriming && 
                   (CurrentAction.State == IDDCommandState.OnGoing || CurrentAction.State == IDDCommandState.Pending));
        }

        /// <summary>
        /// Runs the base reset, then detaches both handlers before deregistering indications, so
        /// late indications do not reach this controller's handlers.
        /// </summary>
        protected override void ControllerReset()
        {
            base.ControllerReset();
            _status.OnIDDStatusUpdate -= OnStatusUpdate;
            _commandControlPoint.OnIDDCommandControlPointEvent -= OnCommandControlPoint;
            _commandControlPoint.SetOpToComplete();
            _status.DeRegisterForIndications();
            _commandControlPoint.DeRegisterForIndications();
        }

        
        /// <summary>
        /// On success the caller gets Success immediately; the actual start, progress and end
        /// arrive later through IDDPrimingEvent.
        /// </summary>
        public IDDControllerStatus StartPriming()
        {
            var status = IsPrimingReady;
            if (status == IDDControllerStatus.Ready)
            {
                SetControllerCommand(IDDCommand.StartPriming);
                CurrentAction.State = IDDCommandState.Pending;
                 _commandControlPoint.OnIDDCommandControlPointEvent += OnCommandControlPoint;
                _commandControlPoint.RegisterForIndications();
                // The written amount is 1 × _multiplier, cast to ushort.
                if (_commandControlPoint.WriteStartPriming((ushort)(_primingDefaultUinits * _multiplier)))
                {
                    // Status indications are subscribed only after the start write succeeds. On a
                    // failed write the method returns Busy without subscribing to status.
                    _status.OnIDDStatusUpdate += OnStatusUpdate;
                    _status.RegisterForIndications();
                    status = IDDControllerStatus.Success;
                }
                else {
                    status = IDDControllerStatus.Busy;
                }
            }
            return status;
        }

        /// <summary>
        /// Reuses the subscriptions made by StartPriming: IsPrimingActive requires a start to be in
        /// progress, and switching the command to StopPriming makes later status updates route to
        /// OnPrimingStopStatusUpdate. Returns Ready when nothing is priming.
        /// </summary>
        public IDDControllerStatus StopPriming()
        {
            IDDControllerStatus rtnVal;
            if(_commandControlPoint != null && _status != null)
            {
                if (IsControllerPairedConnected)
                {
                    if (IsPrimingActive)
                    {
                        SetControllerCommand(IDDCommand.StopPriming);

                        CurrentAction.State = IDDCommandState.Pending;
                        _commandControlPoint.WriteStopPriming();
                        rtnVal = IDDControllerStatus.Success;
                    }
                    else
                        rtnVal = IDDControllerStatus.Ready;
                }
                else 
                {
                    rtnVal = IDDControllerStatus.Disconnected;
                }
            }
            else 
            {
                rtnVal = IDDControllerStatus.ControllerNull;
            }
            return rtnVal;
        }

        /// <summary>
        /// Start handling works as a small state machine. Priming while Pending moves to OnGoing.
        /// Waiting while OnGoing means priming finished. Any other defined state while active is
        /// passed on as a reservoir update. Undetermined raises an error. A command other than
        /// StartPriming is reported as CommandOutOfSync.
        /// </summary>
        private void OnPrimingStartStatusUpdate(IDDStatusUpdateEventArgs eventArgs)
        {
            var opState = eventArgs.OperationalState;

            if (CurrentAction.Command == IDDCommand.StartPriming)
            {
                if (opState != IDDOperationalState.Undetermined)
                {
                    if (opState == IDDOperationalState.Priming &&
                     CurrentAction.State == IDDCommandState.Pending)
                    {
                      OnPrimingStarted();
                    }
                    else if (opState == IDDOperationalState.Waiting &&
                             CurrentAction.State == IDDCommandState.OnGoing)
                    {
                        OnPrimingComplete();
                    }
                    else if (IsPrimingActive)
                    {
                        OnReservoirUpdate(eventArgs.ReserviorRemaining, _primingDefaultUinits);
                    }
                }
                else
                {
                    OnPrimingError();
                }
            }
            else
            {
                OnPrimingError(IDDCommandState.CommandOutOfSync);
            }
        }

          private void OnPrimingStarted()
        {
            CurrentAction.State = IDDCommandState.OnGoing;
            IDDPrimingEvent?.Invoke(this, new IDDPrimingEventArgs
            {
                Action = CurrentAction
            });
        }

        /// <summary>
        /// Sets IsPrimed, which persists it, and raises the event before the reset, so subscribers
        /// see the Complete action while handlers are still attached.
        /// </summary>
        private void OnPrimingComplete() 
        {
            CurrentAction.State = IDDCommandState.Complete;
            IsPrimed = true;
            IDDPrimingEvent?.Invoke(this, new IDDPrimingEventArgs
            {
                Action = CurrentAction
            });
            ControllerReset();
        }

        private void OnPrimingStopped()
        {
            CurrentAction.State = IDDCommandState.Complete;
            IDDPrimingEvent?.Invoke(this, new IDDPrimingEventArgs
            {
                Action = CurrentAction
            });
            ControllerReset();
        }

        /// <summary>
        /// Marks the action Error and notifies subscribers; unlike the complete and stop paths, it
        /// does not call ControllerReset.
        /// </summary>
        private void OnPrimingError()
        {
            CurrentAction.State = IDDCommandState.Error;
            IDDPrimingEvent?.Invoke(this, new IDDPrimingEventArgs
            {
                Action = CurrentAction
            });
        }

         /// <summary>
         /// Lets callers report a specific failure state, such as CommandOutOfSync.
         /// </summary>
         private void OnPrimingError(IDDCommandState state)
        {
            CurrentAction.State = state;
             IDDPrimingEvent?.Invoke(this, new IDDPrimingEventArgs
            {
                Action = CurrentAction
            });
        }

        /// <summary>
        /// Only Waiting while the stop is Pending ends the stop. Other defined states are ignored,
        /// and Undetermined raises an error.
        /// </summary>
        private void OnPrimingStopStatusUpdate(IDDStatusUpdateEventArgs eventArgs)
        {
            var opState = eventArgs.OperationalState;

            if (CurrentAction.Command == IDDCommand.StopPriming)
            {
                if (opState != IDDOperationalState.Undetermined)
                {
                    if (opState == IDDOperationalState.Waiting &&
                     CurrentAction.State == IDDCommandState.Pending)
                    {
                      OnPrimingStopped();
                    }
                }
                else
                {
                    OnPrimingError();
                }
            }
            else
            {
                OnPrimingError(IDDCommandState.CommandOutOfSync);
            }
        }

        /// <summary>
        /// Commands other than StartPriming and StopPriming drop status updates silently.
        /// </summary>
        private void OnStatusUpdate(object sender, IDDStatusUpdateEventArgs eventArgs)
        {
            switch (CurrentAction.Command)
            {
                case IDDCommand.StartPriming:
                    OnPrimingStartStatusUpdate(eventArgs);
                    break;

                case IDDCommand.StopPriming:
                    OnPrimingStopStatusUpdate(eventArgs);
                    break;
            }
        }

        /// <summary>
        /// The StartPriming case takes no action; priming progress is tracked from status updates
        /// instead.
        /// </summary>
        private void OnCommandControlPoint(object sender, IDDControlPointEventArgs<CCPOpCode> eventArgs)
        {
            var opCode = eventArgs.Command;
            switch (opCode)
            {
                case CCPOpCode.StartPriming:
                    break;
            }
        }

    }
}
