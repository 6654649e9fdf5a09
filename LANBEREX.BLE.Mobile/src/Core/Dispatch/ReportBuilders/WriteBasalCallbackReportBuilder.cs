/*
 * Reads command control point replies to writing a basal rate profile template.
 * BuildReportFromCallback acts only on callbacks whose characteristic id equals the configured
 * command control point id parsed as a Guid, and returns null for any other callback.
 * OnCommandControlPoint treats the template-write response as complete or failed according to its
 * transaction-completed flag. A generic response code, or any other opcode, is turned into an
 * IddErrorReport through OnError.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class WriteBasalCallBackReportBuilder : IIddUpdateReportBuilder
    {
        private readonly IInsulinServiceUtil _serviceUtil;
        private readonly CharacteristicOptions _charUuidList;

        public WriteBasalCallBackReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
        {
            _serviceUtil = serviceUtil;
            _charUuidList = config.CharacteristicOptions;
        }

        public IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback)
        {
            IIddRequestReport report = null;
            // Guid.Parse throws a FormatException if the configured id is not a valid GUID string.
            // Comparing parsed Guids ignores letter case.
            if (callback.CharacteristicId == Guid.Parse(_charUuidList.IddCommandControlPointId))
            {
                report = OnCommandControlPoint(callback.Data);
            }
            return report;
        }

        private IIddRequestReport OnCommandControlPoint(byte[] data)
        {
            var cpData = _serviceUtil.DecodeControlData(data);

            IIddRequestReport report = null;
            if (cpData.OpCode == (int)CCPOpCode.WriteBasalRateProfileTemplateRsp)
            {
                var writeBasalTemplateRsp = new IddBasalWriteResponse(cpData.Operand);
                // A template-write response that did not complete the transaction is reported as
                // OperationError, not as an ongoing state.
                report = new IddRequestReport(writeBasalTemplateRsp.IsTransactionCompleted ? IddOperationStatus.OperationComplete : IddOperationStatus.OperationError, data);
            }
            else if (cpData.OpCode == (int)CCPOpCode.ResponseCode)
            {
                // A generic response code here always means failure. The decoded request opcode
                // and value go into the exception message.
                var resp = _serviceUtil.DecodeResponseCode(cpData.Operand);
                var ex = new Exception($"WriteBasalTemplate failed: {(CCPOpCode)cpData.OpCode} | {cpData.Operand} | {resp.RequestOpCode} | {resp.Value}");
                report = OnError(ex, data);
            }
            // This catches any opcode other than the two above, so the method never returns null.
            if (report == null)
            {
                var ex = new Exception($"WriteBasalTemplate fatally failed: {(CCPOpCode)cpData.OpCode} | {cpData.Operand}");
                report = OnError(ex, data);
            }
            return report;
        }

        private IIddRequestReport OnError(Exception ex, byte[] data)
        {
            return new IddErrorReport(IddOperationStatus.OperationError, data, ex);
        }
    }
}
