/*
 * Contract implemented by IDDStatusStateChanged; it exposes the latest notification's set flags
 * read-only, alongside the event that reports them.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public interface IIDDStatusStateChanged
    {
        event EventHandler<IDDStatusStateChangedEventArgs> IDDStatusStateChangedEvent;
        List<IDDStatusStateChangedFlags> QueuedSetFlags { get; }
        
        bool DeRegisterForIndications();

        void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data);

        bool RegisterForIndications();
    }
}
