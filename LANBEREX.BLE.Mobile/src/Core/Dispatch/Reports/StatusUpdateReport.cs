/*
 * Wraps a status update with its status and raw bytes; unlike the flags report, it accepts a null
 * update.
 */
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class StatusUpdateReport : IddRequestReport
    {
        public IddStatusUpdate StatusUpdate { get; set; }

        public StatusUpdateReport(IddStatusUpdate update,
                                    IddOperationStatus type,
                                    byte[] data) : base(type, data)
        {
            StatusUpdate = update;
        }
    }
}
