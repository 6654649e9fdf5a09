/*
 * Contract for the status characteristic: indication registration, an explicit StatusRead, a
 * handler for incoming bytes, and an event raising IDDStatusUpdateEventArgs.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public interface IIDDStatus
    {
         event EventHandler<IDDStatusUpdateEventArgs> OnIDDStatusUpdate;

        bool DeRegisterForIndications();

        void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data);

        bool RegisterForIndications();

        void StatusRead();
        void ClearEventListeners();
    }
}
