/*
 * Declares fault handling: callers register or deregister for FaultEvent notifications, and can
 * deactivate the device or acknowledge an alarm by advisory type.
 */
using System;

using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
    public interface ISystemFaultController
    {
        event EventHandler<IDDEventArgsBase> FaultEvent;
        IDDControllerStatus DeregisterForFaultEvents();
        IDDControllerStatus RegisterForFaultEvents();
        IDDControllerStatus DeactivateDevice();
        IDDControllerStatus AcknowledgeAlarm(IDDAdvisoryType type);
    }
}
