/*
 * Builds the payload that sets the initial reservoir fill level: the two-byte opcode followed by
 * the two bytes of the ushort units value.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    /// <inheritdoc/>
    public class FillReservoirPayloadBuilder : IFillReservoirPayloadBuilder
    {
        /// <inheritdoc/>
        public byte[] BuildFillDevicePayload(ushort units)
        {
            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.SetInitialReservoirFillLevel);
            var unitsBytes = BitConverter.GetBytes(units);


            return opcode.Concat((unitsBytes.ToArray()))
                .ToArray();
        }
    }
}
