/*
 * Configures the base command-with-response builder for the StopPriming command on the command
 * control point. It expects CCPOpCode.ResponseCode as both response values. Report building is
 * fully inherited, with only a debug log added.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class StopPrimingCallBackReportBuilder : CommandWithResponseReportBuilder
    {
        public StopPrimingCallBackReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(
                serviceUtil, config,
                config.CharacteristicOptions.IddCommandControlPointId,
                (int) CCPOpCode.StopPriming,
                (int) CCPOpCode.ResponseCode, (int) CCPOpCode.ResponseCode)
        {
            BleLogger.Debug($"{this}: StopPrimingCallBackReportBuilder");
        }
    }
}
