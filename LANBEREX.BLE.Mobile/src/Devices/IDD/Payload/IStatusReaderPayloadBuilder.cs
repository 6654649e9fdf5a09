/*
 * Builds byte payloads for status reader requests: active basal and bolus reads, counters,
 * delivered and daily insulin, and status resets.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.Enums;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload {
    public interface IStatusReaderPayloadBuilder
    {
		byte[] BuildGetActiveBasalRateDelivery();
		/// <summary>
		/// id picks the bolus, and valueSelection picks which of its amounts to report.
		/// </summary>
		byte[] BuildGetActiveBolusDelivery(int id, BolusValueSelection valueSelection);
		byte[] BuildGetActiveBolusIds();
		byte[] BuildGetCounter(CounterType counterType, CounterValueSelection valueSelection);
		byte[] BuildGetDeliveredInsulin();
		byte[] BuildGetTotalDailyInsulinStatus();
		byte[] BuildResetStatusPayload(StatusChangedBit bit);
		/// <summary>
		/// Overload that resets several status-changed bits in one payload.
		/// </summary>
		byte[] BuildResetStatusPayload(IEnumerable<StatusChangedBit> bits);
    }
}
