/*
 * Defines a menu item as a title plus an async action. The action receives the source device model
 * and a loose list of extra objects, and returns a DeviceServiceResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Integration.Model;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Integration.Devices
{
	public class DeviceMenuItemActionParams
	{
		public DeviceModel Source { get; set; }
		public List<object> OtherParams { get; private set; }

		public DeviceMenuItemActionParams()
		{
			// The setter is private, so callers fill this list rather than replace it. It is never
			// null after construction.
			OtherParams = new List<object>();
		}
	}
	public class DeviceMenuItem
	{
		public string Title { get; set; }
		public Func<DeviceMenuItemActionParams, Task<DeviceServiceResult>> Action { get; set; }
		public DeviceModel Device { get; set; }

		public DeviceMenuItem()
		{

		}
		public DeviceMenuItem(string title, Func<DeviceMenuItemActionParams, Task<DeviceServiceResult>> action)
		{
			Title = title;
			Action = action;
		}
	}
}
