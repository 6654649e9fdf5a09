/*
 * Binds the shared command/response handling to the SetInitialReservoirFillLevel opcode on the
 * Command Control Point. A ResponseCode reply naming that opcode completes on Success and reports
 * OperationError otherwise, while replies naming other commands yield null.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;
using System;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class FillReservoirCallbackReportBuilder : CommandWithResponseReportBuilder
    {
        public FillReservoirCallbackReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config) : base(serviceUtil, config, config.CharacteristicOptions.IddCommandControlPointId, (ushort)CCPOpCode.SetInitialReservoirFillLevel, (ushort)CCPOpCode.ResponseCode, (ushort)CCPOpCode.ResponseCode)
        {
            Console.WriteLine($"{this}: FillReservoirReportBuilder");
        }
    }
}
