/*
 * Interprets Command Control Point replies to a cancel-bolus request, expecting the dedicated
 * CancelBolusRsp opcode rather than the generic response code. The base class classifies each
 * reply first. This builder then passes null and error reports through unchanged and wraps every
 * other request report in a bolus report carrying a 16-bit value read from the reply operand.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class CancelBolusCallBackReportBuilder : CommandWithResponseReportBuilder
    {
        public CancelBolusCallBackReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config) : base(serviceUtil, config, config.CharacteristicOptions.IddCommandControlPointId, (ushort)CCPOpCode.CancelBolus, (ushort)CCPOpCode.CancelBolusRsp, (ushort)CCPOpCode.ResponseCode)
        {
            Console.WriteLine($"{this}: CancelBolusCallBackReportBuilder");
            
        }

        public override IIddRequestReport OnControlPoint(byte[] byteStream)
        {
            IIddRequestReport report = base.OnControlPoint(byteStream);
            
            switch (report)
            {
                case null:
                    return report;
                case IddErrorReport errorReport:
                    report = errorReport;
                    break;
                case IddRequestReport requestReport:
                {
                    ControlPointData controlData = new ControlPointData(report.Data);
                    // The first two operand bytes are read in machine byte order, so on a
                    // little-endian device the operand bytes 0x05 0x00 give 5; an operand shorter
                    // than two bytes makes BitConverter throw.
                    report = new IddBolusReport(BitConverter.ToUInt16(controlData.Operand, 0), requestReport);
                    break;
                }
            }
            return report;
        }
    }
}
