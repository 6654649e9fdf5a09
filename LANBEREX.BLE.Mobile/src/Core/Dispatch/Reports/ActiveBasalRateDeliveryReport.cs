/*
 * Wraps a parsed active basal rate response in a report whose Data is the response's raw bytes; a
 * null response throws NullReferenceException before the base null check runs.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class ActiveBasalRateDeliveryReport : IddRequestReport
    {
        public ActiveBasalRateDeliveryResponse ActiveBasal { get; set; }

        public ActiveBasalRateDeliveryReport(ActiveBasalRateDeliveryResponse activeBasal, IddOperationStatus status) : base(status, activeBasal.RawBytes)
        {
            ActiveBasal = activeBasal;
        }
    }
}
