/*
 * Watcher for temporary basal rate changes, with the same register, deregister and active-flag
 * shape as the basal rate monitor.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices;
using LANBEREX.BLE.Mobile.Devices.IDD;
using System;

namespace LANBEREX.BLE.Mobile.Devices
{
	public interface ITBRChangeMonitor
    {
		bool IsMonitorActive { get; }

		event EventHandler<IDDEventArgsBase> TBRChangeEvent;

		IDDControllerStatus DeregisterMonitor ();
        IDDControllerStatus RegisterMonitor();
	}

}
