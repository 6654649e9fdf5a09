/*
 * Builds command control point payloads for annunciation handling and device deactivation. Confirm
 * and snooze share one layout, a two-byte opcode followed by the two-byte annunciation instance
 * id, so each yields four bytes and they differ only in opcode; deactivate sends the opcode alone.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    /// <inheritdoc/>
    public class SystemPayloadBuilder : ISystemPayloadBuilder
    {
        /// <inheritdoc/>
        public byte[] BuildConfirmAnnunciationPayload(ushort instanceId)
        {
            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.ConfirmAnnunciation);
            // The annunciation instance id is appended as two bytes after the opcode.
            var buildInstanceId = BitConverter.GetBytes(instanceId);

            return opcode
                .Concat(buildInstanceId)
                .ToArray();
        }

        /// <inheritdoc/>
        public byte[] BuildSnoozeAnnunciationPayload(ushort instanceId)
        {
            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.SnoozeAnnunciation);
            var buildInstanceId = BitConverter.GetBytes(instanceId);

            return opcode
                .Concat(buildInstanceId)
                .ToArray();
        }

        /// <inheritdoc/>
        public byte[] BuildDeactivateDevicePayload()
        {
            // With no operand, the payload is just the two opcode bytes.
            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.DeactivateDevice);

            return opcode;
        }
    }
}
