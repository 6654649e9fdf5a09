/*
 * Watcher for basal rate changes that raises BasalRateChangeEvent. Registering and deregistering
 * each return a controller status, and IsMonitorActive reports whether it is registered.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices;
using LANBEREX.BLE.Mobile.Devices.IDD;
using System;

namespace LANBEREX.BLE.Mobile.Devices
{
	public interface IBasalRateChangeMonitor
    {
		bool IsMonitorActive { get; }

		event EventHandler<IDDEventArgsBase> BasalRateChangeEvent;

		IDDControllerStatus DeregisterMonitor ();
        IDDControllerStatus RegisterMonitor();
	}

}
