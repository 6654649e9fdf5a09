/*
 * Basal delivery contract: readiness and write-in-progress state, an event for results, and
 * commands that return an IDDControllerStatus for reading or writing the program, setting or
 * cancelling temporary rates, and deactivation.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
    public interface IIDDBasalController
    {
        IDDControllerStatus IsBasalReady { get; }

        bool IsBasalWriteActive { get; }

        event EventHandler<IDDEventArgsBase> IDDBasalEvent;

        IDDControllerStatus CancelTemporaryBasalRate();

        IDDControllerStatus DeactivateBasal();

        IDDControllerStatus ReadBasalRateProgram();

        IDDControllerStatus SetTemporaryBasalRate(IIDDTemporaryBasalConfig config, ushort value, ushort duration);

        IDDControllerStatus WriteBasalRateProgram(IDDTemplate program);
    }
}
