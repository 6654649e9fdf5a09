/*
 * Reports the outcome of the SetTherapyControlState command on the command control point. It
 * expects CCPOpCode.ResponseCode as both response values, and all decoding is inherited from the
 * base.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class SuspendInsulinReportBuilder : CommandWithResponseReportBuilder
    {
        public SuspendInsulinReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config)
            : base(
                serviceUtil, config,
                config.CharacteristicOptions.IddCommandControlPointId,
                (int)CCPOpCode.SetTherapyControlState,
                (int)CCPOpCode.ResponseCode, (int)CCPOpCode.ResponseCode)
            { Console.WriteLine($"{this}: SuspendInsulinReportBuilder");
            }
    }
}
