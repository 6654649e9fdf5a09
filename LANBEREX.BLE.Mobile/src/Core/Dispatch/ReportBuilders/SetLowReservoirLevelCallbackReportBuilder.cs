/*
 * Configures the base command-with-response builder for the set-low-reservoir-level command on the
 * command control point. It expects the generic CCPOpCode.ResponseCode both as the response opcode
 * and as the response-code argument. It adds no decoding of its own, only a debug log in the
 * constructor.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class SetLowReservoirLevelCallBackReportBuilder : CommandWithResponseReportBuilder
    {
        public SetLowReservoirLevelCallBackReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(
                serviceUtil, config,
                config.CharacteristicOptions.IddCommandControlPointId,
                (int)CCPOpCode.SetLowReservoirLevel,
                (int)CCPOpCode.ResponseCode, (int)CCPOpCode.ResponseCode)
        {
            BleLogger.Debug($"{this}: SetLowReservoirLevelCallBackReportBuilder");
        }
    }
}
