/*
 * Gives callers one entry point for pump requests. Each request can subscribe the caller's handler
 * to the matching controller event, then calls that controller and returns its status.
 * Subscriptions build up across calls and stay until DeregisterListenerAction removes them. Most
 * requests catch exceptions, log them and return Unknown, so callers get a status instead of an
 * exception. The one handler type, EventHandler<IDDEventArgsBase>, fits every controller event, so
 * a single callback can follow bolus, basal, priming, reservoir and fault activity.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Internal;
using System;


namespace LANBEREX.BLE.Mobile.Devices
{
	/// <summary>
	/// Facade that attaches the caller's handler to the matching controller event and then forwards
	/// the request.
	/// </summary>
	public class IDDRequestHandler:IIDDRequestHandler
	{
        /// <summary>
        /// Set once in the constructor and never checked for null, so a missing controller fails
        /// only when a request first uses it; inside a try block that becomes a logged Unknown.
        /// </summary>
        private readonly IIDDBolusController _bolusController;
        private readonly IIDDBasalController _basalController;
        private readonly IIDDPrimeController _primeController;
        private readonly IIDDReservoirController _reservoirController;
        private readonly ISystemFaultController _systemFaultController;
        private readonly IIDDDateTimeController _dateTimeController;

        /// <summary>
        /// The parameters take reservoir before prime, which is not the order of the fields, so
        /// positional callers must follow this signature.
        /// </summary>
        public IDDRequestHandler(IIDDBolusController bolusController,
            IIDDBasalController basalController,
            IIDDReservoirController reservoirController,
            IIDDPrimeController primeController,
            ISystemFaultController systemFaultController,
            IIDDDateTimeController dateTimeController)
        {
            _bolusController = bolusController;
            _basalController = basalController;
            _primeController = primeController;
            _reservoirController = reservoirController;
            _systemFaultController = systemFaultController;
            _dateTimeController = dateTimeController;
        }

        /// <summary>
        /// Detaches one handler from every controller event; returns false only if a step throws,
        /// leaving later steps undone.
        /// </summary>
        public bool DeregisterListenerAction(EventHandler<IDDEventArgsBase> eventHandler)
        {
            // Starts false so that any exception path reports failure.
            bool rtnVal = false;
            try
            {
                _bolusController.IDDBolusEvent -= eventHandler;
                // The pattern match skips this step when the bolus controller is not an
                // IDDController, unlike the cast in ListenForReservoirEvents, which throws.
                if (_bolusController is IDDController iddController)
                {
                    iddController.IDDReservoirStatusEvent -= eventHandler;
                }
                // Bolus cleanup runs between unsubscriptions, so an exception there skips the
                // basal, priming, reservoir and fault unsubscriptions.
                _bolusController.CleanUp();
                _basalController.IDDBasalEvent -= eventHandler;
                _primeController.IDDPrimingEvent -= eventHandler;
                // No method here subscribes to this event, because reservoir subscriptions go
                // through the bolus controller; the reservoir controller declares it as a
                // field-like event, so removing a handler that was never added does nothing.
                _reservoirController.IDDReservoirEvent -= eventHandler;
                _systemFaultController.FaultEvent -= eventHandler;
                // Reached only when every unsubscription and the cleanup ran without throwing.
                rtnVal = true;
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to unsubscribe from controller events", ex);
            }
            return rtnVal;
        }

        /// <summary>
        /// Each call with a handler subscribes it again; passing the same handler on repeated calls
        /// makes it fire once per subscription until deregistered.
        /// </summary>
        public IDDControllerStatus CancelBolus(EventHandler<IDDEventArgsBase> eventHandler = null) 
        {
            try
            {
                // Subscribing before the call means an event raised while the request is still
                // running can reach the handler.
                ListenForBolusControllerEvents(eventHandler);
                // The handler stays attached after this returns, whatever the status, so later
                // events for this bolus still reach it.
                return _bolusController.CancelBolus();
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to cancel bolus", ex);
                // Exceptions from the controller are logged and reported as Unknown rather than
                // rethrown.
                return IDDControllerStatus.Unknown;
            }
        }

        public IDDControllerStatus DeactivateBasal(EventHandler<IDDEventArgsBase> eventHandler = null)
        {
            try
            {
                ListenForBasalControllerEvent(eventHandler);
                // Exceptions from either the subscription or the controller call end up in the
                // catch below.
                return _basalController.DeactivateBasal();
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to deactivate activate basal", ex);
                return IDDControllerStatus.Unknown;
            }
        }

        /// <summary>
        /// Always asks the reservoir controller to skip registering for indications.
        /// </summary>
        public void CallBackDoorCommand(IDDFillDebugCommands debugCommand)
        {
            // The returned status is dropped and there is no try block. In the reservoir
            // controller this attaches its response handler without registering for indications,
            // and it sets a static flag that silences reservoir error events in every instance.
            _reservoirController.SetBackdoorFillCommand(debugCommand, true);
        }
        /// <summary>
        /// Reservoir events are hooked through the bolus controller, because bolus progress also
        /// reports reservoir status.
        /// </summary>
        public void RegisterForOnGoingBolusEvents(EventHandler<IDDEventArgsBase> eventHandler)
        {
            // Neither call is wrapped in a try block, so the cast in ListenForReservoirEvents can
            // throw straight to the caller.
            ListenForBolusControllerEvents(eventHandler);
            ListenForReservoirEvents(eventHandler);
        }
        public IDDControllerStatus SetActiveBasalProgram(IDDTemplate iDDTemplate, EventHandler<IDDEventArgsBase> eventHandler = null)
        {
            try
            {
                ListenForBasalControllerEvent(eventHandler);
                // The template is passed to the basal controller unchanged.
                return _basalController.WriteBasalRateProgram(iDDTemplate);
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to set active basal", ex);
                return IDDControllerStatus.Unknown;
            }
        }

        public IDDControllerStatus SetBolus(float unitsOfBolus, EventHandler<IDDEventArgsBase> eventHandler = null)
        {
            try
            {
                ListenForBolusControllerEvents(eventHandler);
                // Reservoir status comes from the bolus controller, so both subscriptions end up
                // on that one object.
                ListenForReservoirEvents(eventHandler);
                // The float units go to the bolus controller unchanged.
                return _bolusController.SetBolus(unitsOfBolus);
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to set bolus", ex);
                return IDDControllerStatus.Unknown;
            }
        }

        public IDDControllerStatus StartPriming(EventHandler<IDDEventArgsBase> eventHandler = null)
        {
            try
            {
                ListenForPrimeControllerEvents(eventHandler);
                // In the prime controller this returns Success once the start is written, Busy on
                // a failed write, or the readiness status. Progress then arrives later as priming
                // events, moving from Pending to OnGoing to Complete.
                return _primeController.StartPriming();
            }
            catch(Exception ex)
            {
                BleLogger.Error("Failure to start priming", ex);
                return IDDControllerStatus.Unknown;
            }
        }

        public IDDControllerStatus FillReservoir(float fillAmount, EventHandler<IDDEventArgsBase> eventHandler = null)
        {
            try
            {
                ListenForReservoirEvents(eventHandler);
                // In the reservoir controller this returns Invalid for an amount above its default
                // capacity or a repeat fill after success. Otherwise it returns the readiness
                // status, Busy on a failed write, or Success once the write is accepted.
                return _reservoirController.SetReservoirFillLevel(fillAmount);
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to fill reservoir", ex);
                return IDDControllerStatus.Unknown;
            }
        }

        public IDDControllerStatus DeactivateDevice(EventHandler<IDDEventArgsBase> eventHandler = null)
        {
            try
            {
                BleLogger.Debug($"IDDRequestHandler DeactivateDevice");
                // The same fault event is shared by device deactivation and both alarm
                // acknowledgements, so one handler may see results from all of them.
                ListenForSystemFaultControllerEvents(eventHandler);
                return _systemFaultController.DeactivateDevice();
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to DeactivateDevice", ex);
                return IDDControllerStatus.Unknown;
            }
        }

        public IDDControllerStatus AcknowledgeReservoirLowAlarm(EventHandler<IDDEventArgsBase> eventHandler = null)
        {
            try
            {
                BleLogger.Debug($"IDDRequestHandler AcknowledgeAlarm");
                ListenForSystemFaultControllerEvents(eventHandler);
                // Only the advisory type differs from AcknowledgeExpiringAlarm.
                return _systemFaultController.AcknowledgeAlarm(IDDAdvisoryType.ReservoirLow);
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to AcknowledgeAlarm", ex);
                return IDDControllerStatus.Unknown;
            }
        }

        public IDDControllerStatus AcknowledgeExpiringAlarm(EventHandler<IDDEventArgsBase> eventHandler = null)
        {
            try
            {
                BleLogger.Debug($"IDDRequestHandler AcknowledgeAlarm");
                ListenForSystemFaultControllerEvents(eventHandler);
                return _systemFaultController.AcknowledgeAlarm(IDDAdvisoryType.Expiring);
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to AcknowledgeAlarm", ex);
                return IDDControllerStatus.Unknown;
            }
        }

        public IDDControllerStatus SetTemporaryBasalRate(IIDDTemporaryBasalConfig config, ushort value, ushort duration, EventHandler<IDDEventArgsBase> eventHandler = null)
       {
            try
            {
                ListenForBasalControllerEvent(eventHandler);
                // The value and duration go to the basal controller unchanged; their meaning is
                // set there.
                return _basalController.SetTemporaryBasalRate(config, value, duration);
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to SetTemporaryBasalRate", ex);
                return IDDControllerStatus.Unknown;
            }
        }

        public IDDControllerStatus CancelTemporaryBasalRate(EventHandler<IDDEventArgsBase> eventHandler = null)
        {
            try
            {
                ListenForBasalControllerEvent(eventHandler);
                // Uses the same basal event as the other basal requests.
                return _basalController.CancelTemporaryBasalRate();
            }
            catch (Exception ex)
            {
                BleLogger.Error("Failure to SetTemporaryBasalRate", ex);
                return IDDControllerStatus.Unknown;
            }
        }

        /// <summary>
        /// Unlike the other requests, the date-time and basal program reads do not catch
        /// exceptions.
        /// </summary>
        public IDDControllerStatus ReadBasalRateProgram()
        {
            // With no try block, an exception here propagates to the caller.
            return _basalController.ReadBasalRateProgram();
        }

        /// <summary>
        /// Takes no handler, since the date-time controller raises no events. In that controller
        /// the result is Success, Busy on a failed write, or the readiness status.
        /// </summary>
        public IDDControllerStatus SetCurrentDateTime()
        {
            // Writes the device's local time at the moment of the call.
            return _dateTimeController.SetCurrentTime(DateTimeOffset.Now);
        }

        public DateTimeOffset GetCurrentDateTime()
        {
            // When the controller is not ready this is the default DateTimeOffset, which equals
            // DateTimeOffset.MinValue, and it is not wrapped in a try block.
            return _dateTimeController.GetCurrentTime();
        }

        /// <summary>
        /// Subscribes to the reservoir status event of the bolus controller, not to the reservoir
        /// controller; this cast throws if the bolus controller is not an IDDController.
        /// </summary>
        private void ListenForReservoirEvents(EventHandler<IDDEventArgsBase> eventHandler)
        {
            // A null handler skips the subscription, but the request still runs.
            if (eventHandler != null)
            {
                ((IDDController)_bolusController).IDDReservoirStatusEvent += eventHandler;
            }
        }

        private void ListenForPrimeControllerEvents(EventHandler<IDDEventArgsBase> eventHandler)
        {
            if (eventHandler != null)
            {
                // Each += adds another entry, even for a handler already subscribed, so repeat
                // requests with one handler multiply its calls.
                _primeController.IDDPrimingEvent += eventHandler;
            }
        }

        private void ListenForBasalControllerEvent(EventHandler<IDDEventArgsBase> eventHandler)
        {
            if (eventHandler != null)
            {
                // Basal events from every basal request go to the same subscribers.
                _basalController.IDDBasalEvent += eventHandler;
            }
        }

        private void ListenForBolusControllerEvents(EventHandler<IDDEventArgsBase> eventHandler)
        {
            if (eventHandler != null)
            {
                // Bolus, cancel and ongoing-bolus registration all add here.
                _bolusController.IDDBolusEvent += eventHandler;
            }
        }

        private void ListenForSystemFaultControllerEvents(EventHandler<IDDEventArgsBase> eventHandler)
        {
            if (eventHandler != null)
            {
                // Stays subscribed until DeregisterListenerAction removes it.
                _systemFaultController.FaultEvent += eventHandler;
            }
        }

    }
}
