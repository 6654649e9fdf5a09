/*
 * Asynchronously starts and stops priming; here, starting takes no unit count.
 */
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public interface IPrimingRequestHandler
    {
		Task<IddRequestResponse> StartPriming ();
		Task<IddRequestResponse> StopPriming ();
	}
}
