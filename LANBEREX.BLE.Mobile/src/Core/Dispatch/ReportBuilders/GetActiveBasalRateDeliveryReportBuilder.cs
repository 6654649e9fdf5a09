/*
 * Turns the status reader control point's reply to a get-active-basal-rate-delivery request into
 * an ActiveBasalRateDeliveryReport. The base class is set up with the request and response
 * opcodes, and its OnControlPoint does the first decoding. This override then rewraps the result,
 * so error reports and request reports both reach callers as the basal report type. Any other
 * result passes through unchanged.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class GetActiveBasalRateDeliveryReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// Passed to the base as the response-code argument for the status reader control point.
        /// Command control point builders pass CCPOpCode.ResponseCode in this position instead.
        /// </summary>
        private const int StatusReaderResponseCode = 0x0303;

        public GetActiveBasalRateDeliveryReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(serviceUtil, config,
                config.CharacteristicOptions.IddStatusReaderControlPointId,
                (int)SRCPOpCode.GetActiveBasalRateDelivery,
                (int)SRCPOpCode.GetActiveBasalRateDeliveryRsp, StatusReaderResponseCode)
            { Console.WriteLine($"{this}: GetActiveBasalRateDeliveryReportBuilder");
            }

        public override IIddRequestReport OnControlPoint(byte[] byteStream)
        {
            var report = base.OnControlPoint(byteStream);
            // A null from the base is returned as is, and no wrapper is built.
            if (report == null)
                return report;

            // An error reply keeps its failure status but still carries a response parsed from the
            // error's control data operand.
            if (report is IddErrorReport errReport)
            {
                report = new ActiveBasalRateDeliveryReport(
                    new ActiveBasalRateDeliveryResponse(errReport.ControlData.Operand),
                                                        errReport.OperationStatus);
            }
            else if (report is IddRequestReport requestReport)
            {
                var controlPointData = new ControlPointData(requestReport.Data);

                ActiveBasalRateDeliveryResponse basalRateResponse = null;
                // The response is parsed only on OperationComplete. For any other status the
                // report holds a null response next to that status.
                if (requestReport.OperationStatus == IddOperationStatus.OperationComplete)
                {
                    basalRateResponse = new ActiveBasalRateDeliveryResponse(controlPointData.Operand);
                }

                report = new ActiveBasalRateDeliveryReport(basalRateResponse, requestReport.OperationStatus);
            }

            return report;
        }
    }
}
