/*
 * Asynchronously reads the device's current time as a typed response, or writes a new one.
 */
using System;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
	public interface ITimeRequestHandler
	{
		Task<IddRequestResponse<DateTimeOffset>> ReadCurrentTime ();
		Task<IddRequestResponse> WriteCurrentTime (DateTimeOffset dateTime);

	}
}
