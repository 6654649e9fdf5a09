/*
 * Contract for an annunciation source: indication registration, a handler for incoming bytes, and
 * an event carrying IDDAnnunciationEventArgs.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public interface IIDDAnnunciationStatus
    {
        event EventHandler<IDDAnnunciationEventArgs> AnnunciationEvent;

        bool DeRegisterForIndications();

        void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data);

        bool RegisterForIndications();
    }
}
