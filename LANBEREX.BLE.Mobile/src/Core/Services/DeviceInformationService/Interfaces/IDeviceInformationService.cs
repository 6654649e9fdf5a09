/*
 * Asynchronous contract for reading the device's information record and for checking tab removal.
 */
using LANBEREX.BLE.Mobile.Core.Services.DeviceInformationService;
using LANBEREX.BLE.Mobile.Core.Services.DeviceInformationService.Interfaces;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Core.Services.DeviceInformationService.Interfaces
{
	public interface IDeviceInformationService
    {
		Task<DeviceInformation> ReadDeviceInformation ();
		/// <summary>
		/// The nullable result allows a null outcome besides true and false.
		/// </summary>
		Task<bool?> AssertTabRemoval ();
     }
}
