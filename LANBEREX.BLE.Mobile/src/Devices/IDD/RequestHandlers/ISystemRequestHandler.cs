/*
 * Deactivates the device and acknowledges or snoozes an advisory by instance id, asynchronously.
 */
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
	public interface ISystemRequestHandler
	{
		Task<IddRequestResponse> DeactivateDevice();
		Task<IddRequestResponse> AcknowledgeAdvisory(int instanceId);
		Task<IddRequestResponse> SnoozeAdvisory(int instanceId);
	}
}
