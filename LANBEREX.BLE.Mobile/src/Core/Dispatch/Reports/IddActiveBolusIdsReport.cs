/*
 * Wraps an active bolus ids response in a report whose Data is its raw bytes; a null response
 * fails while RawBytes is read.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class IddActiveBolusIdsReport : IddRequestReport
    {
        public ActiveBolusIdsResponse ActiveBolusIds { get; set; }

        public IddActiveBolusIdsReport(ActiveBolusIdsResponse activeBolusIds, IddOperationStatus status) : base(status, activeBolusIds.RawBytes)
        {
            ActiveBolusIds = activeBolusIds;
        }
    }
}
