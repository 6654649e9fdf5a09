/*
 * Sets up the shared command-with-response report builder for the activate-profile-templates
 * exchange. It passes the command control point id from the configuration, a fixed numeric value,
 * and the ActivateProfileTemplatesRsp and ResponseCode opcodes to the base class, then logs the
 * construction.
 */
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Devices.IDD;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;
using Errors = LANBEREX.BLE.Mobile.Logging.Errors;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    /// <summary>
    /// The constructor reads config.CharacteristicOptions while building the base arguments, so a
    /// null config throws NullReferenceException before the base constructor runs.
    /// </summary>
    public class ActivateBasalCallBackReportBuilder : CommandWithResponseReportBuilder
    {
        /// <summary>
        /// Everything beyond the base builder is the listed control point and constants; this class
        /// adds no behaviour of its own.
        /// </summary>
        public ActivateBasalCallBackReportBuilder(IInsulinServiceUtil serviceUtil,
                                            IddConfiguration config)
            : base(serviceUtil,
                    config,
                    config.CharacteristicOptions.IddCommandControlPointId,
                    4654,
                    (ushort)CCPOpCode.ActivateProfileTemplatesRsp,
                    (ushort)CCPOpCode.ResponseCode)
        {
            // This runs only after the base constructor has finished, so the log line marks a
            // fully built instance.
            BleLogger.Debug($"{this}: ActivateBasalCallBackReportBuilder");
        }
    }
}
