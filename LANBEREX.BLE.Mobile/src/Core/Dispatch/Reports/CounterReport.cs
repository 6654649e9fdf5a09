/*
 * Wraps a counter response in a report whose Data is the response's own raw bytes; the response
 * must be non-null.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class CounterReport : IddRequestReport
    {
        public CounterResponse Response { get; set; }

        public CounterReport(CounterResponse response, IddOperationStatus status) : base(status, response.RawBytes)
        {
            Response = response;
        }
    }
}
