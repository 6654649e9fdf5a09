/*
 * Asynchronously asks the device to fill its reservoir with a unit count.
 */
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
	public interface IFillReservoirRequestHandler
	{
		Task<IddRequestResponse> FillReservoir(ushort units);
	}
}
