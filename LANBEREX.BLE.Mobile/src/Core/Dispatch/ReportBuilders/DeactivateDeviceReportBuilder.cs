/*
 * Binds the shared command/response handling to the DeactivateDevice opcode; the command completes
 * only when a ResponseCode reply naming DeactivateDevice carries the Success value, and any other
 * value reports OperationError.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class DeactivateDeviceReportBuilder : CommandWithResponseReportBuilder
    {
        public DeactivateDeviceReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config) : base(serviceUtil, config, config.CharacteristicOptions.IddCommandControlPointId, (ushort)CCPOpCode.DeactivateDevice, (ushort)CCPOpCode.ResponseCode, (ushort)CCPOpCode.ResponseCode)
        {
            Console.WriteLine($"{this}: DeactivateDeviceReportBuilder");
        }
    }
}
