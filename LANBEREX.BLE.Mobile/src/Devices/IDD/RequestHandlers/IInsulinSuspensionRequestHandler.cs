/*
 * Asynchronously suspends insulin delivery for a byte-sized duration or resumes it.
 */
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public interface IInsulinSuspensionRequestHandler
    {
		Task<IddRequestResponse> SuspendInsulin (byte duration);
		Task<IddRequestResponse> ResumeSuspendedInsulin ();
	}
}
