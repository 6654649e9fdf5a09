using System;

namespace LANBEREX.BLE.Mobile.Devices
{
    /// <summary>
    /// Priming contract: start and stop commands that return a status, readiness and activity
    /// checks, and a results event.
    /// </summary>
    public interface IIDDPrimeController
    {
        IDDControllerStatus IsPrimingReady { get; }

        bool IsPrimingActive { get; }

        event EventHandler<IDDEventArgsBase> IDDPrimingEvent;

        IDDControllerStatus StartPriming();

        IDDControllerStatus StopPriming();
    }
}
