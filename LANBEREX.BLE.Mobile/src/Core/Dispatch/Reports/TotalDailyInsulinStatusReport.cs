/*
 * Wraps a total daily insulin status response in a report whose Data is its raw bytes; the
 * response must be non-null.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class TotalDailyInsulinStatusReport : IddRequestReport
    {
        public TotalDailyInsulinStatusResponse DailyInsulin { get; set; }

        public TotalDailyInsulinStatusReport(TotalDailyInsulinStatusResponse dailyInsulin, IddOperationStatus status) : base(status, dailyInsulin.RawBytes)
        {
            DailyInsulin = dailyInsulin;
        }
    }
}
