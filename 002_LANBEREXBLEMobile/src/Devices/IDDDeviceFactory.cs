using System;
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
	public class IDDDeviceFactory : IIDDDeviceFactory
	{
		readonly IIDDDevice _currentDevice;
		/// <summary>
		/// The device is required, because every later call reads it without a null check.
		/// </summary>
		public IDDDeviceFactory(IIDDDevice currentDevice)
		{
			if (currentDevice == null) {
				throw new ArgumentException("Device cannot be null");
			}
			_currentDevice = currentDevice;
		}

		public IIDDDevice GetCurrentDevice()
		{
			return _currentDevice;
		}

		public ICTSCurrentTime CreateCurrentTime()
		{
			// When the device has no current-time object, a fresh one is built with no peripheral
			// instead of returning null.
			if(_currentDevice.CurrentTime == null)
			{
				return new CTSCurrentTime(null);
			}

			return _currentDevice.CurrentTime;
		}
	}
}
