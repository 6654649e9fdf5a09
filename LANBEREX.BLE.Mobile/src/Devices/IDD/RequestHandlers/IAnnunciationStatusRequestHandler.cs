/*
 * Asynchronously fetches the device's annunciation status, wrapped in a typed request response.
 */
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public interface IAnnunciationStatusRequestHandler
    {
		Task<IddRequestResponse<AnnunciationStatus>> GetAnnunciationStatus ();
	}
}
