/*
 * Builds the report for a get-delivered-insulin request on the status reader control point. After
 * the base builder decodes the reply, only a request report with OperationComplete status is
 * replaced by a delivered insulin report built from the control point operand. The status is
 * carried over from the base report.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    /// <summary>
    /// Reads the delivered insulin totals through the status reader control point. Only completed
    /// replies are parsed, and errors and ongoing replies keep the base report type.
    /// </summary>
    public class GetDeliveredInsulinReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// Same failure reply code as the other status reader builders, passed to the base after
        /// the request and response opcodes.
        /// </summary>
        private const int StatusReaderResponseCode = 0x0303;

        public GetDeliveredInsulinReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(serviceUtil, config,
                config.CharacteristicOptions.IddStatusReaderControlPointId,
                (int)SRCPOpCode.GetDeliveredInsulin,
                (int)SRCPOpCode.GetDeliveredInsulinRsp, StatusReaderResponseCode)
            { Console.WriteLine($"{this}: GetDeliveredInsulinReportBuilder");
            }

        public override IIddRequestReport OnControlPoint(byte[] byteStream)
        {
            var report = base.OnControlPoint(byteStream);
            if (report == null)
                return report;

            if (report is IddRequestReport requestReport)
            {
                var controlPointData = new ControlPointData(requestReport.Data);

                if (requestReport.OperationStatus == IddOperationStatus.OperationComplete)
                {
                    report = new DeliveredInsulinReport(new DeliveredInsulinResponse(controlPointData.Operand), requestReport.OperationStatus);
                }
            }

            // Null results and reports that were not rewrapped reach here unchanged.
            return report;
        }

    }
}
