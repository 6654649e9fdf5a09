/*
 * Handles the command control point reply and the status updates that follow a set-bolus command.
 * OnControlPoint reads the bolus id from the first two operand bytes and wraps it in an
 * IddBolusReport. A completed acknowledgement is relabelled OperationOnGoing, and other statuses
 * are wrapped together with the base report. OnStatusUpdate converts the remaining reservoir
 * amount out of device units using the configured UnitMultiplier.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class SetBolusCallBackReportBuilder : CommandWithStatusFlagChangeAndUpdatesReportBuilder
    {
        public SetBolusCallBackReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(
                serviceUtil,
                config,
                CCPOpCode.SetBolus, CCPOpCode.SetBolusRsp)
        {
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback)
        {
            return base.BuildReportFromCallback(callback);
        }

        public override IIddRequestReport OnControlPoint(byte[] byteStream)
        {
            var report = base.OnControlPoint(byteStream);

            if (report == null) return report;
            // Error reports are returned unchanged.
            if (report is IddErrorReport errReport)
            {
                report = errReport;
            }
            else if (report is IddRequestReport requestReport)
            {
                var responseData = new ControlPointData(report.Data);
                // BitConverter reads the first two operand bytes in the platform's byte order. An
                // operand shorter than two bytes makes it throw an ArgumentException.
                var bolusId = BitConverter.ToUInt16(responseData.Operand, 0);

                if (report.OperationStatus == IddOperationStatus.OperationComplete)
                {
                        // A completed acknowledgement becomes OperationOnGoing, so the bolus is
                        // not reported as finished at this point.
                        report = new IddBolusReport(bolusId, IddOperationStatus.OperationOnGoing, report.Data);
                }
                else
                    report = new IddBolusReport(bolusId, report);
            }

            return report;
        }

        public override IIddRequestReport OnStatusUpdate(byte[] data)
        {
            var report = base.OnStatusUpdate(data);
            if (report is StatusUpdateReport updateReport)
            {
                // For example, a raw remaining value of 1234 with a UnitMultiplier of 100 gives
                // 12.34. Math.Round keeps two decimals and rounds midpoints to even. Results that
                // are not a StatusUpdateReport pass through unchanged.
                var res = Convert.ToDouble(updateReport.StatusUpdate.ReserviorRemaining) / _config.UnitMultiplier;
                report = new ReservoirStatusReport(Math.Round(res, 2), IddOperationStatus.OperationOnGoing, updateReport.Data);
            }
            return report;
        }
    }
}
