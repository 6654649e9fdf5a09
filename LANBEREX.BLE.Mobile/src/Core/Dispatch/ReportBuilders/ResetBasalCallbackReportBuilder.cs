/*
 * Builds reports for the ResetTemplateStatus command on the command control point. It passes the
 * response code opcode as both the expected reply and the error code, and leaves every decision to
 * the base class.
 */
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class ResetBasalCallBackReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// Success is recognised only from a response code that names 0x121D.
        /// </summary>
        public ResetBasalCallBackReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config) : base(serviceUtil, config, config.CharacteristicOptions.IddCommandControlPointId, (ushort)CCPOpCode.ResetTemplateStatus, (ushort)CCPOpCode.ResponseCode, (ushort)CCPOpCode.ResponseCode)
        {
            // The log line starts with this instance's ToString text.
            BleLogger.Debug($"{this}: ResetBasalCallBackReportBuilder");
        }
    }
}
