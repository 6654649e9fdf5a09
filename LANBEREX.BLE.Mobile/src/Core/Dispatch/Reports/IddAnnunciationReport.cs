/*
 * Exposes a parsed annunciation status as a report: its numeric type and status are mapped onto
 * enums, and the whole status object is kept as Details. One constructor takes the operation
 * status and logs the mapping; the other assumes OperationComplete.
 */
using LANBEREX.BLE.Mobile.Core.Interfaces;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class IddAnnunciationReport : IddRequestReport
    {
        public IddAnnunciationType ErrorType { get; set; }

        public IddAnnunciationState State { get; set; }

        public AnnunciationStatus Details { get; set; } = new AnnunciationStatus();

        /// <summary>
        /// Leaves Data null and leaves Details as an empty AnnunciationStatus rather than null.
        /// </summary>
        public IddAnnunciationReport()
        {
        }

        public IddAnnunciationReport(AnnunciationStatus annunciation, IddOperationStatus status)
          : base(status, annunciation.RawBytes)
        {
            // These are plain casts, so a Type or Status value with no matching enum member still
            // converts without error.
            ErrorType = (IddAnnunciationType)annunciation.Type;
            State = (IddAnnunciationState)annunciation.Status;
            Details = annunciation;
            BleLogger.Debug($"IddAnnunciationReport: Type {ErrorType} | State {State} Details | Id: {Details.InstanceId}");
        }

        /// <summary>
        /// Same mapping as above, but the operation status is fixed to OperationComplete and
        /// nothing is logged.
        /// </summary>
        public IddAnnunciationReport(AnnunciationStatus annunciation)
          : base(IddOperationStatus.OperationComplete, annunciation.RawBytes)
        {
            ErrorType = (IddAnnunciationType)annunciation.Type;
            State = (IddAnnunciationState)annunciation.Status;
            Details = annunciation;
        }
    }
}
