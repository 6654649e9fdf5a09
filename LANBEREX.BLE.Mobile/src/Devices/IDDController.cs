/*
 * Base for IDD controllers. It holds the injected current action, which tracks command, state and
 * opcode, and the controller document, which is persisted whenever a property changes.
 * SetControllerCommand starts an operation and opens a log record; ControllerReset logs that
 * record, marked successful only if the state is Complete, and returns the action to Idle.
 * Reservoir delivery progress is worked out in increments of 0.05 units and kept in static
 * counters shared by every instance, then reported in units through IDDReservoirStatusEvent.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Util;

namespace LANBEREX.BLE.Mobile.Devices
{
    /// <summary>
    /// Abstract class designed to encapsulate all instances of information for each atomic duty (bolus, basal, etc)
    /// the controller is responsible for.
    /// </summary>
    public abstract class IDDController
    {
        /// <summary>
        /// activitiy log service responsitory for storing idd activity
        /// </summary>
        private readonly IActivityLogService _activityLogService;

        protected readonly IIDDDeviceFactory _iddDeviceFactory;
        protected readonly IIDDService _iddDataService;

        /// <summary>
        /// Derived controllers read and change this shared object directly. The properties here and
        /// in derived classes decide readiness from it.
        /// </summary>
        protected IIDDControllerAction CurrentAction;

        protected IIDDControllerDocument ControllerDoc;

        readonly string TAG = nameof(IDDController);

        /// <summary>
        /// 1 unit == 20 multiplier
        /// 1 unit == 20 increments
        /// "Resolution 0.05 units per increment"
        /// 1 unit == 20 increments => increments * .05 => 1 unit == 1
        /// </summary>
        protected const double _multiplier = 20;

        protected const double _defaultCapcity = 300;

        static object _lock = new object();
        /// <summary>
        /// These counters are static, so they are shared by every controller instance. They hold
        /// increments, not units, and ResetReservoirStats zeroes them.
        /// </summary>
        static double LeftToBeDelivered = 0;
        static double UnitsRequested = 0;
        static double TotalDelivered = 0;

        /// <summary>
        /// Backing field for the IDDReservoirStatusEvent property. Assigning to that property
        /// replaces any earlier handler.
        /// </summary>
        private EventHandler<IDDEventArgsBase> _iddResUpdate;

        /// <summary>
        /// Constructor for the IDDController
        /// </summary>
        /// <param name="controllerDocFactory">IDD controller document factory</param>
        /// <param name="iddDeviceFactory">IDD device factory</param>
        /// <param name="iddDataService">IDD Service</param>
        /// <param name="currentAction">current controller action</param>
        /// <param name="activityLogService">activity log service</param>
        public IDDController(IIDDControllerDocumentFactory controllerDocFactory, IIDDDeviceFactory iddDeviceFactory, IIDDService iddDataService, IIDDControllerAction currentAction, IActivityLogService activityLogService)
        {
            ControllerDoc = controllerDocFactory.GetControllerDocument();

            _iddDataService = iddDataService;

            _iddDeviceFactory = iddDeviceFactory;

            _activityLogService = activityLogService;

            CurrentAction = currentAction;

            // Subscribes only when the document is the concrete IDDControllerDocument and its
            // IsEventHandlerRegistered check returns false. Other implementations are not
            // persisted on change.
            if(ControllerDoc is IDDControllerDocument doc && !doc.IsEventHandlerRegistered()){
                doc.PropertyChanged += OnDocumentModified;
            }
        }

        private void OnDocumentModified(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            BleLogger.Debug("OnDocumentModified | "+eventArgs.PropertyName);
            // Each property change stores the whole document. When the data service is null,
            // nothing is stored.
            _iddDataService?.StoreIddDeviceState(ControllerDoc);
        }

        public bool IsActionStateActive {
            get {
                // Unlike IsBolusActive, Pending counts here as active.
                return CurrentAction.State == IDDCommandState.Started
                    || CurrentAction.State == IDDCommandState.OnGoing
                    || CurrentAction.State == IDDCommandState.Pending;
            }
        }

        public bool IsControllerIdle {
            get {
                // SystemError counts as idle whatever the command is, so a new command can start
                // after a system fault.
                return (CurrentAction.Command == IDDCommand.None && CurrentAction.State == IDDCommandState.Idle) ||
                    CurrentAction.State == IDDCommandState.SystemError;
            }
        }

        /// <summary>
        /// Whether the IDD is ready to perform another local operation, or hasn't been paired
        /// </summary>
        public IDDControllerStatus IsControllerReady
        {
            get
            {
                // A busy controller reports Busy even when it is also disconnected.
                if (IsControllerIdle)
                {
                    return _iddDeviceFactory.GetCurrentDevice().IsPaired && _iddDeviceFactory.GetCurrentDevice().IsConnected ?
                          IDDControllerStatus.Ready : IDDControllerStatus.Disconnected;
                }
                else
                {
                    return IDDControllerStatus.Busy;
                }
            }
        }

        public bool IsControllerPairedConnected{
            get{
                return _iddDeviceFactory.GetCurrentDevice().IsPaired && _iddDeviceFactory.GetCurrentDevice().IsConnected;
            }
        }

        /// <summary>
        /// protected / local reset for the controller back to the idle state
        /// the following methods must be called to reset controller
        /// ResetReservoirStats();
        ///
        /// </summary>
        protected virtual void ControllerReset()
        {
            if (CurrentLogRecord != null)
            {
                // Success depends on the state at reset time, so callers must set Complete before
                // calling this.
                CurrentLogRecord.OperationWasSuccessful = CurrentAction?.State == IDDCommandState.Complete;

                // The log write is not awaited; a failure is only logged.
                _activityLogService.LogActivity(CurrentLogRecord)
                                   .ContinueWithExceptionHandler((error) =>
                                   {
                                       BleLogger.Error($"Failure to save idd operation => {CurrentLogRecord?.Id}: {CurrentLogRecord?.Command}", error);
                                   });
            }

            CurrentAction.Command = IDDCommand.None;
            CurrentAction.State = IDDCommandState.Idle;
            CurrentAction.OpCode = CCPOpCode.None;

            CurrentLogRecord = null;

            // Clears the shared reservoir counters, so the next reservoir update starts a new
            // tracking run.
            ResetReservoirStats();
        }

        protected void SetControllerCommand(IDDCommand command)
        {
            CurrentAction.Command = command;
            CurrentAction.State = IDDCommandState.Idle;
            CurrentAction.OpCode = CCPOpCode.None;

            // The new record replaces the current one. Only ControllerReset logs a record.
            CurrentLogRecord = new IDDOperationLog(DateTimeOffset.Now, command);
        }

        protected IDDOperationLog CurrentLogRecord { get; set; }

        protected double GetLastUnitsDeliveredUpdated()
        {
            // The value is in increments; callers divide by _multiplier, e.g. 30 is 1.5 units.
            return TotalDelivered;
        }

        protected void ResetReservoirStats(){
            // Disabling updates makes the next OnReservoirUpdate seed the counters again from its
            // target.
            ReservoirUpdatesEnabled = false;
            LeftToBeDelivered = 0;
            UnitsRequested = 0;
            TotalDelivered = 0;
        }

        /// <summary>
        /// Per instance, while the counters it guards are static.
        /// </summary>
        bool ReservoirUpdatesEnabled = false;

        /// <summary>
        /// unitsRemaining is in increments and totalToBeDelivered is in units. Example: a
        /// 2-unit bolus is 40 increments; a reservoir drop from 3000 to 2990 gives 10 delivered, 30
        /// left, and 10 in total.
        /// </summary>
        protected void OnReservoirUpdate(ushort unitsRemaining, double totalToBeDelivered)
        {
            BleLogger.Debug($"{TAG} OnReservoirUpdate: {unitsRemaining}");

            // Only the first update after a reset sets the target: 2 units gives 40 increments for
            // both LeftToBeDelivered and UnitsRequested.
            if(!ReservoirUpdatesEnabled){
                ReservoirUpdatesEnabled = true;

                LeftToBeDelivered = (totalToBeDelivered * _multiplier);
                UnitsRequested = LeftToBeDelivered;
            }

            // The last stored reservoir level is converted to increments, e.g. 149.5 units is
            // 2990. It must be read before the update below overwrites it.
            var unitsCurrent = (ControllerDoc.UnitsRemainingInReservoir * _multiplier);

            var unitsDelivered = unitsCurrent - unitsRemaining;

            ControllerDoc.UpdateUnitsRemainingInReservoir(unitsRemaining / _multiplier);

            LeftToBeDelivered = LeftToBeDelivered - unitsDelivered;
            // Continuing from 2990, a report of 2970 gives 20 delivered. With 30 left from a 40
            // target, this leaves 10 left and 30 total.
            TotalDelivered = (totalToBeDelivered * _multiplier) - LeftToBeDelivered;

            var leftDel = LeftToBeDelivered;

            // Everything is converted back to units except UnitsRequested, which already is. With
            // the numbers above: delivered 1, total 1.5, remaining 0.5.
            IDDReservoirStatusEvent?.Invoke(this, new IDDReservoirStatusEventArgs()
            {
                Action = CurrentAction,
                UnitsRequested = totalToBeDelivered,
                UnitsDelivered = unitsDelivered / _multiplier,
                TotalDelivered = TotalDelivered / _multiplier,
                Remaining = leftDel / _multiplier
            });

            BleLogger.Debug($"{TAG} OnReservoirUpdate | command: {CurrentAction.Command} CurrentCapacity: {ControllerDoc.UnitsRemainingInReservoir} Requested: {UnitsRequested}| UnitsDelivered: {unitsDelivered / _multiplier} TotalDelivered: {TotalDelivered} | Remaining: {leftDel}");
        }

        /// <summary>
        /// used to register callbacks to receive IDD Controller Reservoir updates
        /// </summary>
        public EventHandler<IDDEventArgsBase> IDDReservoirStatusEvent
        {
            get
            {
                return _iddResUpdate;
            }
            set
            {
                _iddResUpdate = value;
            }
        }

        protected int CurrentBolusId
        {
            get
            {
                // Read from and written to the controller document, so a set raises its change
                // notification and may persist it.
                return ControllerDoc.LastBolusId;
            }
            set
            {
                ControllerDoc.SaveLastBolusId(value);
            }
        }

        protected string UniqueCurrentBolusId
        {
            get
            {
                // The "<bolusId>-<guid>" key used for dose records, kept in the document.
                return ControllerDoc.LastBolusUniqueId;
            }
            set
            {
                ControllerDoc.SaveLastBolusUniqueId(value);
            }
        }
    }
}
