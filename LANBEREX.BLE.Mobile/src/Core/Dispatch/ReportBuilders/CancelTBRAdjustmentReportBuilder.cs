/*
 * Binds the shared command/response handling to the CancelTbrAdjustment opcode; because the
 * generic ResponseCode is the expected reply, completion depends on a response code that names
 * this opcode and carries the Success value.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class CancelTBRAdjustmentReportBuilder : CommandWithResponseReportBuilder
    {  
        public CancelTBRAdjustmentReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config) : base(serviceUtil, config, config.CharacteristicOptions.IddCommandControlPointId, (ushort)CCPOpCode.CancelTbrAdjustment, (ushort)CCPOpCode.ResponseCode, (ushort)CCPOpCode.ResponseCode)
        {
            Console.WriteLine($"{this}: CancelTBRAdjustmentReportBuilder");
        }
    }
}
