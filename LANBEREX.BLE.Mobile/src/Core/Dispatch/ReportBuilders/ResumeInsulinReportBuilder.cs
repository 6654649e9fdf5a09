/*
 * Binds the shared command/response handling to the SetTherapyControlState opcode. Only the opcode
 * is matched, so a ResponseCode reply for any requested therapy state completes or fails this
 * builder, whatever state the command asked for.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    /// <summary>
    /// Resume push command wrapper for report builder.
    /// </summary>
    public class ResumeInsulinReportBuilder : CommandWithResponseReportBuilder
    {
        public ResumeInsulinReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config) : base(serviceUtil, config, config.CharacteristicOptions.IddCommandControlPointId, (ushort)CCPOpCode.SetTherapyControlState, (ushort)CCPOpCode.ResponseCode, (ushort)CCPOpCode.ResponseCode)
        {
            Console.WriteLine($"{this}: ResumeInsulinReportBuilder");
        }
    }
}
