/*
 * Contract implemented by IDDStatusReaderControlPoint: five query writes, indication registration,
 * and an event raising each reply tagged with its SRCPOpCode. ClearEventListeners exists on the
 * class but not on this interface.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public interface IIDDStatusReaderControlPoint
    {
        event EventHandler<IDDControlPointEventArgs<SRCPOpCode>> StatusReaderControlPointEvent;

        bool DeRegisterForIndications();

        void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data);

        bool RegisterForIndications();
        void WriteGetActiveBasalRateDelivery();
        void WriteGetActiveBolusDelivery();
        void WriteGetActiveBolusIDs();
        void WriteGetDeliveredInsulin();
        void WriteGetInsulinOnBoard();


    }
}
