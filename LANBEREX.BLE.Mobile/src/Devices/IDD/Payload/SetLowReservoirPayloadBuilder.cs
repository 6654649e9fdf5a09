/*
 * Builds the low reservoir level command: units are scaled by the configured multiplier and
 * written as two bytes after the two-byte opcode, four bytes in all.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    /// <inheritdoc/>
    public class SetLowReservoirPayloadBuilder : ISetLowReservoirPayloadBuilder
    {
        /// <summary>
        /// Read on every build, so a null configuration fails only when a payload is built, not at
        /// construction.
        /// </summary>
        private readonly IddConfiguration _config;

        public SetLowReservoirPayloadBuilder(IddConfiguration config)
        {
            _config = config;
        }
        /// <inheritdoc/>
        public byte[] BuildSetLowReservoirPayload(ushort units)
        {
            // Scaled to device units, e.g. 10 units × 20 = 200; results above 65535 wrap on the
            // ushort cast.
            var amount = (ushort)(units * _config.UnitMultiplier);

            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.SetLowReservoirLevel);
            var amountBytes = BitConverter.GetBytes(amount);

            return opcode.Concat(amountBytes.ToArray())
                .ToArray();
        }
    }
}
