/*
 * Builds the four-byte therapy control state payloads. Both suspend and resume use the same
 * opcode. Suspend sends 0x33 and the given duration byte, and resume sends 0x55 and a second byte.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    /// <inheritdoc/>
    public class InsulinSuspensionPayloadBuilder : IInsulinSuspensionPayloadBuilder
    {
        /// <inheritdoc/>
        public byte[] BuildSuspendInsulinPayload(byte Duration)
        {
            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.SetTherapyControlState);
            var flags = new byte[] { 0x33, Duration };
            return opcode.Concat(flags)
                .ToArray();
        }

        public byte[] BuildResumeInsulinPayload()
        {
            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.SetTherapyControlState);
            // A short takes two bytes, which keeps this payload four bytes long like the suspend
            // payload. The second byte is 0x00.
            var flags = BitConverter.GetBytes((short)0x55);
            return opcode.Concat(flags)
                .ToArray();
        }

    }
}
