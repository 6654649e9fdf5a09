/*
 * Builds priming command payloads: start appends the ushort unit count to the two-byte opcode,
 * giving four bytes in BitConverter order, while stop sends the opcode alone.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    /// <inheritdoc/>
    public class PrimingPayloadBuilder : IPrimingPayloadBuilder
    {
        /// <inheritdoc/>
        public byte[] BuildStartPrimingPayload(UInt16 units)
        {
            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.StartPriming);
            // The priming amount is sent as given, without the unit multiplier.
            var unitsBytes = BitConverter.GetBytes(units);

            return opcode.Concat(unitsBytes.ToArray())
                .ToArray();
        }

        /// <inheritdoc/>
        public byte[] BuildStopPrimingPayload()
        {
            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.StopPriming);

            // Stop carries no operand, so the result is exactly two bytes.
            return opcode;
        }
    }
}
