/*
 * Wraps a delivered insulin response in a report that reuses its raw bytes as Data; a null
 * response fails while RawBytes is read.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class DeliveredInsulinReport : IddRequestReport
    {
        public DeliveredInsulinResponse DeliveredInsulin { get; set; }

        public DeliveredInsulinReport(DeliveredInsulinResponse deliveredInsulin, IddOperationStatus status) : base(status, deliveredInsulin.RawBytes)
        {
            DeliveredInsulin = deliveredInsulin;
        }
    }
}
