/*
 * Turns a characteristic update into an annunciation report when it arrives on the configured
 * annunciation status characteristic. On each call the configured UUID string is parsed to a Guid
 * and compared with the callback's id. A match is parsed into AnnunciationStatus and wrapped in
 * IddAnnunciationReport. If parsing throws, the result is an IddErrorReport that carries the raw
 * bytes and the exception.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Logging;
using Errors = LANBEREX.BLE.Mobile.Logging.Errors;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class AnnunciationCallBackReportBuilder : IIddUpdateReportBuilder
    {
        private readonly CharacteristicOptions _charUuidList;

        public AnnunciationCallBackReportBuilder(IddConfiguration config)
        {
            _charUuidList = config.CharacteristicOptions;
            Console.WriteLine($"{this}: AnnunciationCallBackReportBuilder");
        }

        public IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback)
        {
            IIddRequestReport report = null;
            // This parse sits outside the try, so a malformed configured UUID throws
            // FormatException to the caller.
            Guid annunciationId = new Guid(_charUuidList.IddAnnunciationStatusId);

            if (callback.CharacteristicId == annunciationId)
            {
                try
                {
                    Console.WriteLine($"{this}: BuildReportFromCallback");
                    report = new IddAnnunciationReport(new AnnunciationStatus(callback.Data), IddOperationStatus.OperationError);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{this}: BuildReportFromCallback FAILED");
                    report = new IddErrorReport(IddOperationStatus.OperationError, callback.Data, ex);
                }
            }

            // The result is null for any other characteristic, so callers must null-check it.
            return report;
        }
    }
}
