/*
 * Decodes every callback as a status update, whatever characteristic it came from. It logs the
 * update's flags, operational state and reservoir value, and returns a StatusUpdateReport that is
 * always OperationOnGoing. It holds no state besides the service util.
 */
using System.Diagnostics;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class StatusUpdateCallBackReportBuilder : IIddUpdateReportBuilder
    {
        private readonly IInsulinServiceUtil _serviceUtil;

        
        public StatusUpdateCallBackReportBuilder(IInsulinServiceUtil serviceUtil)
        {
            _serviceUtil = serviceUtil;
            BleLogger.Debug($"{this}: StatusUpdateCallBackReportBuilder");
        }

        public IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback)
        {
            var statusUpdate = _serviceUtil.DecodeStatusUpdate(callback.Data);
            BleLogger.Debug($"{this}: StatusUpdateCallBackReportBuilder: flags: {statusUpdate.Flags} OpState: {statusUpdate.OperationalState} Res: {statusUpdate.ReserviorRemaining}");
            return new StatusUpdateReport(statusUpdate, IddOperationStatus.OperationOnGoing, callback.Data);
        }
    }
}
