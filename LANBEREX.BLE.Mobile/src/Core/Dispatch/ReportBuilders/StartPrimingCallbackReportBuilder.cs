/*
 * Follows a priming run by reading two characteristics: the command control point acknowledgement
 * of StartPriming and the status updates that come after it. BuildReportFromCallback picks the
 * handler by comparing lower-cased characteristic ids, and a callback from any other
 * characteristic yields null. The acknowledgement handler accepts only a generic response code for
 * StartPriming with Success, and it reports that as ongoing. The status handler maps Priming to
 * ongoing, Waiting to complete and Standby to error. Everything else becomes an IddErrorReport
 * through OnError, which also logs it.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class StartPrimingCallBackReportBuilder : IIddUpdateReportBuilder
    {
        private readonly IInsulinServiceUtil _serviceUtil;
        /// <summary>
        /// Holds the configured characteristic ids used for routing in BuildReportFromCallback.
        /// </summary>
        private readonly CharacteristicOptions _charUuidList;

        public StartPrimingCallBackReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
        {
            _serviceUtil = serviceUtil;
            _charUuidList = config.CharacteristicOptions;
        }

        public IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback)
        {
            IIddRequestReport report = null;
            var characteristicId = callback.CharacteristicId.ToString().ToLower();

            // Lower-casing both sides makes the match ignore letter case.
            if (characteristicId.Equals(_charUuidList.IddCommandControlPointId.ToLower()))
            {
                report = OnCommandControlPoint(callback.Data);
                // report cannot be null here, because both handlers fall back to OnError.
                BleLogger.Debug($"{this}: StartPrimingCallBackReportBuilder {report.OperationStatus}");
            }
            else if (characteristicId.Equals(_charUuidList.IddStatusId.ToLower()))
            {
                report = OnStatusUpdate(callback.Data);
                BleLogger.Debug($"{this}: StartPrimingCallBackReportBuilder {report.OperationStatus}");
            }

            return report;
        }

        private IIddRequestReport OnCommandControlPoint(byte[] data)
        {
            var controlData = _serviceUtil.DecodeControlData(data);
            var res = _serviceUtil.DecodeResponseCode(controlData.Operand);

            IIddRequestReport report = null;
            // All three checks must pass: the opcode is the generic response code, the request it
            // answers is StartPriming, and the value is Success. For example, a Success response
            // to a different request still ends in OnError.
            if (controlData.OpCode == (ushort)CCPOpCode.ResponseCode
                && res.RequestOpCode == (ushort)CCPOpCode.StartPriming
                && res.Value == (Byte)ControlPointResponseCode.Success)
            {
                // Success here only starts the run. The status stays OperationOnGoing until a
                // status update reports Waiting.
                report = new IddRequestReport(IddOperationStatus.OperationOnGoing, data);
            }
            if (report == null)
            {
                var ex = new Exception($"StartPriming failed: {(CCPOpCode)controlData.OpCode} | {res.RequestOpCode} | {res.Value}");
                report = OnError(ex, data);
            }

            return report;
        }

        private IIddRequestReport OnStatusUpdate(byte[] data)
        {
            IIddRequestReport report = null;
            var statusUpdate = _serviceUtil.DecodeStatusUpdate(data);
            // The operational state decides the status: Priming keeps the run ongoing, Waiting
            // completes it and Standby fails it. Any other state falls through to OnError.
            if (statusUpdate.OperationalState == IddOperationalState.Priming)
            {
                report = new StatusUpdateReport(statusUpdate, IddOperationStatus.OperationOnGoing, data);
            }
            else if (statusUpdate.OperationalState == IddOperationalState.Waiting)
            {
                report = new StatusUpdateReport(statusUpdate, IddOperationStatus.OperationComplete, data);
            }
            else if (statusUpdate.OperationalState == IddOperationalState.Standby)
            {
                report = new StatusUpdateReport(statusUpdate, IddOperationStatus.OperationError, data);
            }

            if (report == null)
            {
                var ex = new Exception($"StartPriming Failed: {data}");
                report = OnError(ex, data);
            }
            return report;
        }

        /// <summary>
        /// Logs the message and wraps the exception together with the raw bytes, so the caller can
        /// still inspect the original data.
        /// </summary>
        private IIddRequestReport OnError(Exception ex, byte[] data)
        {
            BleLogger.Debug($"{this}: BuildReportFromCallback Error {ex.Message}");
            return new IddErrorReport(IddOperationStatus.OperationError, data, ex);
        }
    }
}
