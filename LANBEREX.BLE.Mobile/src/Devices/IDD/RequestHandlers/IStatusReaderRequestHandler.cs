/*
 * Sends status reader requests asynchronously. Each method parallels one in the status reader
 * payload builder with the same parameters, and each yields an untyped request response.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public interface IStatusReaderRequestHandler
    {
		Task<IddRequestResponse> GetActiveBasalRateDelivery ();
		/// <summary>
		/// id picks the bolus, and valueSelection picks which of its amounts the device reports.
		/// </summary>
		Task<IddRequestResponse> GetActiveBolusDelivery (int id, BolusValueSelection valueSelection);
		Task<IddRequestResponse> GetActiveBolusIds ();
		Task<IddRequestResponse> GetCounter (CounterType counterType, CounterValueSelection valueSelection);
		Task<IddRequestResponse> GetDeliveredInsulin ();
		Task<IddRequestResponse> GetTotalDailyInsulin ();
		/// <summary>
		/// Single-bit and collection overloads, as in the payload builder.
		/// </summary>
		Task<IddRequestResponse> ResetStatus (StatusChangedBit bit);
		Task<IddRequestResponse> ResetStatus (IEnumerable<StatusChangedBit> bits);
	}
}
