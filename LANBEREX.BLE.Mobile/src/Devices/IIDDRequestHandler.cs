/*
 * Single entry point for device requests. Each command returns an IDDControllerStatus, and most
 * accept an optional result handler that defaults to null. The requests cover bolus, basal,
 * temporary basal, priming, reservoir fill, alarm acknowledgement, deactivation and device time.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
    public interface IIDDRequestHandler
    {
        /// <summary>
        /// Counterpart to the optional handlers the commands accept; returns a bool.
        /// </summary>
        bool DeregisterListenerAction(EventHandler<IDDEventArgsBase> eventHandler);

        /// <summary>
        /// Takes the bolus size in float units, unlike SetTemporaryBasalRate, whose value and
        /// duration are ushort.
        /// </summary>
        IDDControllerStatus SetBolus(float unitsOfBolus, EventHandler<IDDEventArgsBase> eventHandler = null);

        IDDControllerStatus DeactivateBasal(EventHandler<IDDEventArgsBase> eventHandler = null);

        IDDControllerStatus SetActiveBasalProgram(IDDTemplate iDDTemplate,
                                                  EventHandler<IDDEventArgsBase> eventHandler = null);

        IDDControllerStatus CancelBolus(EventHandler<IDDEventArgsBase> eventHandler = null);

        IDDControllerStatus StartPriming(EventHandler<IDDEventArgsBase> eventHandler = null);

        IDDControllerStatus FillReservoir(float fillAmount, EventHandler<IDDEventArgsBase> eventHandler = null);
        
        /// <summary>
        /// ReadBasalRateProgram, SetCurrentDateTime and GetCurrentDateTime take no handler
        /// argument.
        /// </summary>
        IDDControllerStatus ReadBasalRateProgram();

        IDDControllerStatus DeactivateDevice(EventHandler<IDDEventArgsBase> eventHandler = null);

        IDDControllerStatus AcknowledgeReservoirLowAlarm(EventHandler<IDDEventArgsBase> eventHandler = null);

        IDDControllerStatus AcknowledgeExpiringAlarm(EventHandler<IDDEventArgsBase> eventHandler = null);

        /// <summary>
        /// CallBackDoorCommand and RegisterForOnGoingBolusEvents return nothing rather than a
        /// status.
        /// </summary>
        void CallBackDoorCommand(IDDFillDebugCommands debugCommand);

        void RegisterForOnGoingBolusEvents(EventHandler<IDDEventArgsBase> eventHandler);

        IDDControllerStatus SetTemporaryBasalRate(IIDDTemporaryBasalConfig config,
                                                  ushort value,
                                                  ushort duration,
                                                  EventHandler<IDDEventArgsBase> eventHandler = null);

        IDDControllerStatus CancelTemporaryBasalRate(EventHandler<IDDEventArgsBase> eventHandler = null);

        /// <summary>
        /// Takes no time argument, unlike IIDDDateTimeController.SetCurrentTime.
        /// </summary>
        IDDControllerStatus SetCurrentDateTime();
        
        DateTimeOffset GetCurrentDateTime();
    }
}
