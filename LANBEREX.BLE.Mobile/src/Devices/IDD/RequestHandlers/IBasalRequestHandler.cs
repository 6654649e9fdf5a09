/*
 * Asynchronous basal operations on the device: set, activate, reset and deactivate templates, and
 * set or cancel temporary rates.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public interface IBasalRequestHandler
    {
		/// <summary>
		/// Returns a list of responses, unlike the single response of every other operation here.
		/// </summary>
		Task<List<IddRequestResponse>> SetActiveBasal (IDDTemplate template);
		Task<IddRequestResponse> ActivateBasalTemplate ();
		Task<IddRequestResponse> ResetBasalTemplate ();
		Task<IddRequestResponse> DeactivateActiveBasal ();
		Task<IddRequestResponse> SetTemporaryBasalRate (IIDDTemporaryBasalConfig config);
		Task<IddRequestResponse> CancelTemporaryBasalRate ();
    }
}
