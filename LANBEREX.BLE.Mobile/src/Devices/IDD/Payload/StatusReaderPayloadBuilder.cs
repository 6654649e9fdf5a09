/*
 * Builds request payloads for the status reader control point, each starting with a two-byte SRCP
 * opcode in BitConverter order. Parameterless queries send the opcode alone; the others append
 * fixed operands: a 16-bit bolus id and a selector byte, a counter type and a selector byte, or a
 * 16-bit status mask. The builder holds no state, so its methods can be called in any order.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    /// <inheritdoc/>
    public class StatusReaderPayloadBuilder : IStatusReaderPayloadBuilder
    {
        public StatusReaderPayloadBuilder()
        {

        }

        /// <summary>
        /// Like the other parameterless queries, this returns only the two opcode bytes.
        /// </summary>
        public byte[] BuildGetActiveBolusIds()
        {
            var opcode = BitConverter.GetBytes((UInt16)SRCPOpCode.GetActiveBolusIds);

            return opcode;
        }

        /// <summary>
        /// The payload is five bytes: the opcode, two id bytes, then the value selection cast to
        /// one byte.
        /// </summary>
        public byte[] BuildGetActiveBolusDelivery(int id, BolusValueSelection valueSelection)
        {
            var opcode = BitConverter.GetBytes((UInt16)SRCPOpCode.GetActiveBolusDelivery);
            // The id is truncated to 16 bits before being sent.
            var idBdt = BitConverter.GetBytes((UInt16)id);

            return opcode.Concat(idBdt)
                .Concat(new byte[] { (byte)valueSelection })
                .ToArray();
        }

        public byte[] BuildGetActiveBasalRateDelivery()
        {
            var opcode = BitConverter.GetBytes((UInt16)SRCPOpCode.GetActiveBasalRateDelivery);

            return opcode;
        }

        public byte[] BuildGetTotalDailyInsulinStatus()
        {
            var opcode = BitConverter.GetBytes((UInt16)SRCPOpCode.GetTotalDailyInsulinStatus);

            return opcode;
        }

        /// <summary>
        /// Each enum value is cast to a single byte, so any value above 255 loses its high bits;
        /// the payload is always four bytes.
        /// </summary>
        public byte[] BuildGetCounter(CounterType counterType, CounterValueSelection valueSelection)
        {
            var opcode = BitConverter.GetBytes((UInt16)SRCPOpCode.GetCounter);
            var counter = new byte[] { (byte)counterType };
            var selector = new byte[] { (byte)valueSelection };

            return opcode.Concat(counter).Concat(selector).ToArray();
        }

        public byte[] BuildGetDeliveredInsulin()
        {
            var opcode = BitConverter.GetBytes((UInt16)SRCPOpCode.GetDeliveredInsulin);

            return opcode;
        }

        public byte[] BuildResetStatusPayload(StatusChangedBit bit)
        {
            var opcode = BitConverter.GetBytes((UInt16)SRCPOpCode.ResetStatus);
            // The status mask is sent as two bytes in BitConverter order.
            var statusOption = BitConverter.GetBytes((UInt16)bit);

            return opcode
                .Concat(statusOption)
                .ToArray();
        }

        /// <summary>
        /// Produces the same four-byte layout as the single-bit overload; e.g. bits 0x0001 and
        /// 0x0004 sum to 0x0005. A null sequence makes Aggregate throw ArgumentNullException.
        /// </summary>
        public byte[] BuildResetStatusPayload(IEnumerable<StatusChangedBit> bits)
        {
            var opcode = BitConverter.GetBytes((UInt16)SRCPOpCode.ResetStatus);
            // Bits are summed, which equals a bitwise OR only when each bit appears once; a
            // duplicate adds its value twice and corrupts the mask. An empty list yields zero.
            var statusOption = BitConverter.GetBytes(bits.Aggregate((ushort)0, (ushort current, StatusChangedBit option) => (ushort)(current + (ushort)option)));

            return opcode
                .Concat(statusOption)
                .ToArray();
        }
    }
}
