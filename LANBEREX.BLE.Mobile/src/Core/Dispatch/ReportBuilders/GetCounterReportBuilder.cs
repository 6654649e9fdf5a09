/*
 * Builds the report for a get-counter request on the status reader control point. The base builder
 * turns the bytes into a report. A completed request report is then rewrapped as a counter report
 * whose response is parsed from the operand, while null and any other result pass through
 * unchanged.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    /// <summary>
    /// Reads a pump counter through the status reader control point. Only completed replies are
    /// parsed into a counter report, and others keep the base report type.
    /// </summary>
    public class GetCounterReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// Failure reply code for the status reader control point, passed last to the base
        /// constructor.
        /// </summary>
        private const int StatusReaderResponseCode = 0x0303;

        public GetCounterReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(serviceUtil, config,
                config.CharacteristicOptions.IddStatusReaderControlPointId,
                (int)SRCPOpCode.GetCounter,
                (int)SRCPOpCode.GetCounterRsp, StatusReaderResponseCode)
        {
            Console.WriteLine($"{this}: GetCounterReportBuilder");
        }

        public override IIddRequestReport OnControlPoint(byte[] byteStream)
        {
            var report = base.OnControlPoint(byteStream);
            if (report == null)
                return report;

            if (report is IddRequestReport requestReport)
            {
                // Splits the raw reply into opcode and operand, and only the operand reaches the
                // counter response.
                var controlPointData = new ControlPointData(requestReport.Data);

                if (requestReport.OperationStatus == IddOperationStatus.OperationComplete)
                {
                    report = new CounterReport(new CounterResponse(controlPointData.Operand), requestReport.OperationStatus);
                }
            }

            return report;
        }

    }
}
