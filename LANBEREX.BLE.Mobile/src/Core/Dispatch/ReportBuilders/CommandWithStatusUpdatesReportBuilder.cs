using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    /// <summary>
    /// Base class for report builders that need to listen for IDD CommandControlPoint as well as IDD StatusUpdates,
    /// this requires a build for store the status updates that are intended for the instantiating builder only.
    /// </summary>
    public abstract class CommandWithStatusUpdatesReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// Control point replies are judged by the base class, and every status update is forwarded
        /// as ongoing.
        /// </summary>
        public CommandWithStatusUpdatesReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config, CCPOpCode command, CCPOpCode expectedResponse) : base(serviceUtil, config, config.CharacteristicOptions.IddCommandControlPointId, (ushort)command, (ushort)expectedResponse, (ushort)CCPOpCode.ResponseCode)
        {

        }

        public override IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback)
        {
            IIddRequestReport report;

            // Status updates are checked first; all other characteristics go to the base, which
            // accepts only the control point.
            if (callback.CharacteristicId == new Guid(_charUuidList.IddStatusId))
            {
                report = OnStatusUpdate(callback.Data);
            }
            else // default for any other characteristics
            {
                report = base.BuildReportFromCallback(callback);
            }

            return report;
        }

        public virtual IIddRequestReport OnStatusUpdate(byte[] data)
        {
            try
            {
                // Every status update is reported as ongoing, with no check of which command it
                // relates to.
                IddStatusUpdate status = new IddStatusUpdate(data);
                return new StatusUpdateReport(status, IddOperationStatus.OperationOnGoing, data);
            }
            catch (ArgumentNullException ex)
            {
                BleLogger.Debug($"{this}Fatal Error | failed with Ex: {ex}");
                return new IddErrorReport(IddOperationStatus.OperationError, data, ex, null, null, null);
            }
        }
    }
}
