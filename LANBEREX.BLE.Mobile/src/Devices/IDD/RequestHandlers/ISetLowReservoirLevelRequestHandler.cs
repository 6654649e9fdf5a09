/*
 * Asynchronously sets the reservoir level, in units, that is treated as low.
 */
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
	public interface ISetLowReservoirLevelRequestHandler
	{
		Task<IddRequestResponse> SetLowReservoirLevel(ushort units);
	}
}
