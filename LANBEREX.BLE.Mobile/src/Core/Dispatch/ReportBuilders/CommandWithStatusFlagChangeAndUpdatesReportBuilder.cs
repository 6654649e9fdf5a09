/*
 * Turns BLE characteristic-change callbacks into IDD request reports. Notifications from the
 * status-changed characteristic become status-flag-change reports marked as ongoing, and every
 * other callback is handed to the base builder's status-update handling.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public abstract class CommandWithStatusFlagChangeAndUpdatesReportBuilder :
        CommandWithStatusUpdatesReportBuilder
    {
        public CommandWithStatusFlagChangeAndUpdatesReportBuilder(
            IInsulinServiceUtil serviceUtil,
            IddConfiguration config,
            CCPOpCode command,
            CCPOpCode expectedResponse)
            : base(serviceUtil, config, command, expectedResponse)
        {
        }

        public override IIddRequestReport BuildReportFromCallback(
            CharacteristicChangedCallback callback)
        {
            
            // The status-changed UUID string is turned into a Guid on every callback and compared
            // with the callback's characteristic ID.
            if (callback.CharacteristicId == new Guid(_charUuidList.IddStatusChangedId))
            {
                return OnStatusFlagChangeUpdate(callback.Data);
            }

            return base.BuildReportFromCallback(callback);
        }

        public virtual IIddRequestReport OnStatusFlagChangeUpdate(byte[] data)
        {
            try
            {
                // The report keeps both the parsed flags and the raw bytes.
                return new StatusFlagsChangeReport(new IddStatusFlagsChanged(data),
                    IddOperationStatus.OperationOnGoing, data);
            }
            catch (ArgumentNullException e)
            {
                BleLogger.Debug($"{this}Fatal Error | failed with Ex: {e}");
                // Only ArgumentNullException is caught here, and it becomes an error report
                // instead of a status report.
                return new IddErrorReport(IddOperationStatus.OperationError, data, e);
            }
        }
    }
}
