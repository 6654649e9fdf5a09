/*
 * Contract for command data notifications; its handler is a settable property rather than an
 * event, so callers can replace or clear it by assignment.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public interface IIDDCommandData
    {
         EventHandler<IDDControlPointEventArgs<CCPOpCode>> IDDCommandDataEvent { get; set; }

        bool DeRegisterForNotifications();

        void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data);

        bool RegisterForNotifications();

    }
}
