/*
 * Builds the command control point payloads that set and cancel a bolus. The bolus amount is
 * scaled by the configured UnitMultiplier into the device's integer units.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    /// <inheritdoc/>
    public class BolusPayloadBuilder : IBolusPayloadBuilder
    {
        private IddConfiguration _config;

        public BolusPayloadBuilder(IddConfiguration config)
        {
            _config = config;
        }


        public byte[] BuildCancelBolusPayload(int id)
        {
            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.CancelBolus);
            // The id is cast to a 16-bit value, so only its low 16 bits go into the payload.
            var idPayload = BitConverter.GetBytes((UInt16)id);
            var buildIDPayload = new byte[] { idPayload[0], idPayload[1] };

            return opcode
                .Concat(buildIDPayload)
                .ToArray();
        }

        /// <inheritdoc/>
        public byte[] BuildSetBolusPayload(float amount)
        {
            byte[] opcode = BitConverter.GetBytes((UInt16)CCPOpCode.SetBolus);
            byte[] flags = new byte[1];

            byte[] typePayload = new byte[] { 0x33 }; // 0x33 normal bolus

            // Converts insulin units to device amounts. With the multiplier of 20, 1.5 units
            // becomes 30, and 0.07 units becomes 1.4, which the ushort cast truncates to 1. The
            // payload is opcode, a zero flags byte, type 0x33, the two-byte amount, and then two
            // zeroed two-byte fields.
            var fAmount = amount * _config.UnitMultiplier;

            byte[] amountPayload = BitConverter.GetBytes((ushort)fAmount);
            byte[] bolusDelivered = new byte[2]; // 2 bytes
            byte[] bolusDuration = new byte[2];

            return opcode
                .Concat(flags)
                .Concat(typePayload)
                .Concat(amountPayload)
                .Concat(bolusDelivered)
                .Concat(bolusDuration)
                .ToArray();
        }
    }
}
