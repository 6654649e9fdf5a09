/*
 * Asynchronously reads the device status as a typed status update response.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
	public interface IStatusUpdateRequestHandler
	{
		Task<IddRequestResponse<IddStatusUpdate>> GetStatusUpdate ();
	}
}
