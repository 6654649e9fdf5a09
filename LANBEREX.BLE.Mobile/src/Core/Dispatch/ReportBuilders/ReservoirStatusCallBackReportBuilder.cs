/*
 * Converts IDD Status notifications into reservoir level reports independently of any command.
 * Every status update produces a report marked OperationOnGoing, whatever the pump's operational
 * state, and notifications from other characteristics produce null.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class ReservoirStatusCallBackReportBuilder : IIddUpdateReportBuilder
    {
        private readonly IInsulinServiceUtil _serviceUtil;
        private readonly IddConfiguration _config;
        private readonly CharacteristicOptions _charUuidList;

        public ReservoirStatusCallBackReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
        {
            _serviceUtil = serviceUtil;
            _config = config;
            _charUuidList = config.CharacteristicOptions;
            
            Console.WriteLine($"{this}: ReservoirStatusCallBackReportBuilder");
        }

        public IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback)
        {
            ReservoirStatusReport report = null;

            if (callback.CharacteristicId == new Guid(_charUuidList.IddStatusId))
            {
                IddStatusUpdate status = _serviceUtil.DecodeStatusUpdate(callback.Data);
                // The raw remaining amount is divided by the configured unit multiplier and
                // rounded to two decimals with banker's rounding; for example, 1234 with a
                // multiplier of 100 gives 12.34.
                report = new ReservoirStatusReport(Math.Round(Convert.ToDouble(status.ReserviorRemaining) / _config.UnitMultiplier, 2), IddOperationStatus.OperationOnGoing, callback.Data);
            }

            return report;
        }
    }
}
