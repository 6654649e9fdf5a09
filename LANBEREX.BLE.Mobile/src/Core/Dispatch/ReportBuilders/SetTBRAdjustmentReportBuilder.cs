/*
 * Sets up the base command-with-response builder for the TBR adjustment command on the command
 * control point. It uses CCPOpCode.ResponseCode for both expected response values, and all report
 * building is inherited.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class SetTBRAdjustmentReportBuilder : CommandWithResponseReportBuilder
    {
        public SetTBRAdjustmentReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(serviceUtil, config,
                config.CharacteristicOptions.IddCommandControlPointId,
                (int)CCPOpCode.SetTbrAdjustment,
                (int)CCPOpCode.ResponseCode, (int)CCPOpCode.ResponseCode)
            { Console.WriteLine($"{this}: SetTBRAdjustmentReportBuilder");
            }
    }
}
