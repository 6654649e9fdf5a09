/*
 * Builds the report for a snooze-annunciation command answered on the command control point.
 * BuildReportFromCallback lets the base decode the callback first. A request report then becomes a
 * SnoozeAnnunciationReport carrying a 16-bit value read from the operand, or an IddErrorReport
 * when the operand has the wrong length. Any exception along the way, including one from the base,
 * also becomes an IddErrorReport built from the raw callback data.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class SnoozeAnnunciationReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// The snooze response operand must be exactly this many bytes, which is the size of the
        /// UInt16 read below.
        /// </summary>
        public const int OperandLengthBytes = 2;

        public SnoozeAnnunciationReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(
                serviceUtil, config,
                config.CharacteristicOptions.IddCommandControlPointId,
                (int)CCPOpCode.SnoozeAnnunciation,
                (int)CCPOpCode.SnoozeAnnunciationRsp, (int)CCPOpCode.ResponseCode)
        {
            BleLogger.Debug($"{this}: SnoozeAnnunciationReportBuilder");
        }

        public override IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback)
        {
            IIddRequestReport report;
            try
            {
                report = base.BuildReportFromCallback(callback);

                if (report is IddErrorReport errReport)
                {
                    report = errReport;
                }
                else if (report is IddRequestReport requestReport)
                {
                    var controlPointData = _serviceUtil.DecodeControlData(requestReport.Data);
                    // Checking for null and for the exact length first keeps BitConverter.ToUInt16
                    // from throwing on a short operand. Longer operands are rejected as well
                    // rather than read in part.
                    var isOperandCorrectLength = controlPointData.Operand != null && controlPointData.Operand.Length == OperandLengthBytes;
                    if (isOperandCorrectLength)
                    {
                        report = new SnoozeAnnunciationReport(BitConverter.ToUInt16(controlPointData.Operand, 0), requestReport.OperationStatus, requestReport.Data);
                    }
                    else
                    {
                        report = new IddErrorReport(IddOperationStatus.OperationError, requestReport.Data, ex: null);
                    }
                }
            }
            catch (Exception ex)
            {
                // callback.Data is used because the decoded report may not exist when the
                // exception is thrown.
                report = new IddErrorReport(IddOperationStatus.OperationError, callback.Data, ex: ex);
            }
            return report;
        }
    }
}
