/*
 * Declares a reservoir controller contract: a filled flag, a readiness status, a reservoir event,
 * and fill commands that each return an IDDControllerStatus.
 */
using System;

using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
    public interface IIDDReservoirController
    {
        bool IsFilled { get; }
        IDDControllerStatus IsReservoirControllerReady { get; }
        event EventHandler<IDDEventArgsBase> IDDReservoirEvent;
        IDDControllerStatus SetReservoirFillLevel(float units);
        IDDControllerStatus SetBackdoorFillCommand(IDDFillDebugCommands command, bool ignoreIndications = false);
    }
}
