/*
 * Bolus contract: set or cancel a bolus, query readiness and activity, subscribe to results, and
 * CleanUp.
 */
using System;

namespace LANBEREX.BLE.Mobile.Devices
{
    public interface IIDDBolusController
    {
        bool IsBolusActive { get; }

        IDDControllerStatus IsBolusReady { get; }

        event EventHandler<IDDEventArgsBase> IDDBolusEvent;

        IDDControllerStatus CancelBolus();

        IDDControllerStatus SetBolus(float amount);

        void CleanUp();
    }
}
