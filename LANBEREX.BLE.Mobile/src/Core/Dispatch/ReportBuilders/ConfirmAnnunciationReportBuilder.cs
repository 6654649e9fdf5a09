/*
 * Turns command control point notifications for the confirm-annunciation command into reports. The
 * base class first decides whether the bytes yield a report at all. A null or error report is
 * returned as it is. A request report is read again so that its two-byte operand can become a
 * ConfirmAnnunciationReport, which keeps the base report's operation status and raw data.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class ConfirmAnnunciationReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// The operand must be exactly this many bytes to be read as one UInt16.
        /// </summary>
        public const int OperandLengthBytes = 2;

        public ConfirmAnnunciationReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config) : base(serviceUtil, config, config.CharacteristicOptions.IddCommandControlPointId, (ushort)CCPOpCode.ConfirmAnnunciation, (ushort)CCPOpCode.ConfirmAnnunciationRsp, (ushort)CCPOpCode.ResponseCode)
        {
            
            Console.WriteLine($"{this}: ConfirmAnnunciationReportBuilder");
        }

        public override IIddRequestReport OnControlPoint(byte[] byteStream)
        {
            IIddRequestReport report = base.OnControlPoint(byteStream);

            if (report != null)
            {
                switch (report)
                {

                    case IddErrorReport errorReport:
                        report = errorReport;
                        break;
                    case IddRequestReport requestReport:
                    {
                        // Parses the request report's raw bytes again, so the operand comes from
                        // the same notification the base class accepted.
                        ControlPointData controlData = new ControlPointData(report.Data);
                        // A missing or wrong-length operand becomes an error report instead of
                        // throwing during conversion.
                        if (controlData.Operand != null && controlData.Operand.Length == OperandLengthBytes)
                        {
                            // BitConverter uses the machine's byte order: on a little-endian
                            // device, operand bytes 0x34, 0x12 give 0x1234.
                            report = new ConfirmAnnunciationReport(BitConverter.ToUInt16(controlData.Operand, 0),
                                requestReport.OperationStatus, requestReport.Data);
                        }
                        else
                        {
                            report = new IddErrorReport(IddOperationStatus.OperationError, report.Data, null, null, null);
                            break;
                        }


                        break;
                    }
                }
            }

            // This is null when the base class built no report for these bytes.
            return report;
        }
    }
}
