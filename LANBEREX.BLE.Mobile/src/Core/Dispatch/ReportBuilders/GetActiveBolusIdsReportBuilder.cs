/*
 * Builds the report for a get-active-bolus-ids request on the status reader control point. The
 * base builder decodes the reply first. This override then rewraps only a completed request report
 * as an active bolus ids report, parsing the list from the control point operand, and returns any
 * other report unchanged.
 */
using System;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    /// <summary>
    /// Reads the list of active bolus ids through the status reader control point.
    /// </summary>
    public class GetActiveBolusIdsReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// Given to the base as the reply code that this control point uses for failures.
        /// </summary>
        private const int StatusReaderResponseCode = 0x0303;

        public GetActiveBolusIdsReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(serviceUtil, config,
                config.CharacteristicOptions.IddStatusReaderControlPointId,
                (int)SRCPOpCode.GetActiveBolusIds,
                (int)SRCPOpCode.GetActiveBolusIdsRsp, StatusReaderResponseCode)
        { Console.WriteLine($"{this}: GetActiveBolusIdsReportBuilder");
        }

        public override IIddRequestReport OnControlPoint(byte[] byteStream)
        {
            var report = base.OnControlPoint(byteStream);
            // A null from the base is returned as is, before any type check.
            if (report == null)
                return report;

            if (report is IddRequestReport requestReport)
            {
                var controlPointData = new ControlPointData(requestReport.Data);

                //Not 6.3 compliant since missing transaction completed bool, but Bolus Id List should always have Bolus Ids
                if (requestReport.OperationStatus == IddOperationStatus.OperationComplete)
                {
                    // The status is carried over from the base report, and it is always
                    // OperationComplete at this point.
                    report = new IddActiveBolusIdsReport(new ActiveBolusIdsResponse(controlPointData.Operand), requestReport.OperationStatus);
                }
            }

            return report;
        }

    }

}
