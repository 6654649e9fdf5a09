/*
 * Asynchronously starts a bolus of the given units or cancels one in progress by id.
 */
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public interface IBolusRequestHandler
    {
		Task<IddRequestResponse> SetBolus (float unitsToDeliver);
		Task<IddRequestResponse> CancelBolusInProgress (int bolusInProgressId);
	}
}
