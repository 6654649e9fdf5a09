/*
 * Contract for the command control point. It offers write methods for bolus, priming, reservoir
 * fill, basal templates, temporary basal rate and device commands, along with indication
 * registration and an event for replies.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public interface IIDDCommandControlPoint
    {
        /// <summary>
        /// Replies come as IDDControlPointEventArgs keyed by CCPOpCode, the same shape the status
        /// reader uses with SRCPOpCode.
        /// </summary>
        event EventHandler<IDDControlPointEventArgs<CCPOpCode>> OnIDDCommandControlPointEvent;

        void ActivateProfileTemplates();

        bool DeRegisterForIndications();

        void GetTemplateStatusAndDetails();

        void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data);

        void ReadBasalRateProfileTemplate();

        bool RegisterForIndications();

        void SetOpToComplete();

        void WriteBackdoorFillCommand(IDDFillDebugCommands debugCommand);

        void WriteCancelBolus(int id);

        bool WriteSetBolus(float amount);

        bool WriteSetInitialReservoirFillLevel(ushort units);

        bool WriteStartPriming(ushort units);

        void WriteStopPriming();

        void WriteDeactivateBasal();

        bool WriteDeactivateDevice();

        bool WriteAcknowledgeAlarm(IDDAdvisoryType type);

        /// <summary>
        /// Matches the ClearEventListeners method on the status reader and state-changed classes.
        /// </summary>
        void ClearEventListeners();

        bool WriteSetTBRAdjustment(ITBRAdjustment adjustment);

        bool WriteCancelTBRAdjustment();

        bool WriteBasalRateProfileTemplate(IDDTemplate template);

    }
}
