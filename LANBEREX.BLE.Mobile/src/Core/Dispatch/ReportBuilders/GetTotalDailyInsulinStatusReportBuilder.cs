/*
 * Builds the report for a get-total-daily-insulin-status request on the status reader control
 * point. The base builder decodes the reply into a report. This override swaps a completed request
 * report for a total daily insulin status report parsed from the operand, keeping its status, and
 * leaves every other report as the base built it.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    /// <summary>
    /// Reads the total daily insulin status through the status reader control point. Only completed
    /// replies are parsed, and errors and ongoing replies keep the base report type.
    /// </summary>
    public class GetTotalDailyInsulinStatusReportBuilder : CommandWithResponseReportBuilder
    {
        private const int StatusReaderResponseCode = 0x0303;

        public GetTotalDailyInsulinStatusReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(serviceUtil, config,
                config.CharacteristicOptions.IddStatusReaderControlPointId,
                (int)SRCPOpCode.GetTotalDailyInsulinStatus,
                (int)SRCPOpCode.GetTotalDailyInsulinStatusRsp, StatusReaderResponseCode)
            { Console.WriteLine($"{this}: GetTotalDailyInsulinStatusReportBuilder");
            }

        public override IIddRequestReport OnControlPoint(byte[] byteStream)
        {
            var report = base.OnControlPoint(byteStream);
            // A null from the base skips the type checks and is returned directly.
            if (report == null)
                return report;

            if (report is IddRequestReport requestReport)
            {
                // ControlPointData splits the raw bytes so that only the operand is handed to the
                // response parser.
                var controlPointData = new ControlPointData(requestReport.Data);

                if (requestReport.OperationStatus == IddOperationStatus.OperationComplete)
                {
                    report = new TotalDailyInsulinStatusReport(new TotalDailyInsulinStatusResponse(controlPointData.Operand), requestReport.OperationStatus);
                }
            }

            return report;
        }

    }

}
