/*
 * Reads the reply to a get-active-bolus-delivery request on the status reader control point and
 * wraps it as an IddActiveBolusDeliveryReport. OnControlPoint lets the base decode the bytes and
 * then rebuilds the report in two cases. The first is when the operand decodes to the
 * NoActiveBolusForBolusId response code, whatever the reported status. The second is when the
 * operation completed. In every other case the base report goes back unchanged.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class GetActiveBolusDeliveryReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// This is the same response-code value the basal builder passes for the status reader
        /// control point.
        /// </summary>
        private const int StatusReaderResponseCode = 0x0303;

        public GetActiveBolusDeliveryReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(serviceUtil, config,
                config.CharacteristicOptions.IddStatusReaderControlPointId,
                (int)SRCPOpCode.GetActiveBolusDelivery,
                (int)SRCPOpCode.GetActiveBolusDeliveryRsp, StatusReaderResponseCode)
        {
            Console.WriteLine($"{this}: GetActiveBolusIdsReportBuilder");
        }

        public override IIddRequestReport OnControlPoint(byte[] byteStream)
        {
            var report = base.OnControlPoint(byteStream);
            if (report == null)
                return report;

            // Only IddRequestReport results are reshaped, and other report types are returned as
            // the base built them.
            if (report is IddRequestReport requestReport)
            {
                var controlPointData = new ControlPointData(requestReport.Data);

                //Missing Isif 6.3, MIL devices report bolus doesn't exist with wrong operation Id. have to rebuild the report
                var reqCode = _serviceUtil.DecodeResponseCode(controlPointData.Operand)?.Value;
                // The null-conditional leaves reqCode null when the operand does not decode to a
                // response code. A null compares unequal here, so control falls through to the
                // status check.
                if (reqCode == (int)ControlPointResponseCode.NoActiveBolusForBolusId)
                {
                    // This branch is given just the operand, so the response parses the operand
                    // only.
                    report = new IddActiveBolusDeliveryReport(new ActiveBolusDeliveryResponse(controlPointData.Operand), requestReport.OperationStatus);
                }
                else if (requestReport.OperationStatus == IddOperationStatus.OperationComplete)
                {
                    // This builds the same report as the branch above, but it is reached only when
                    // the operand is not that code. A status other than complete, with some other
                    // code, keeps the base report.
                    report = new IddActiveBolusDeliveryReport(new ActiveBolusDeliveryResponse(controlPointData.Operand), requestReport.OperationStatus);
                }
            }

            return report;
        }

    }
}
