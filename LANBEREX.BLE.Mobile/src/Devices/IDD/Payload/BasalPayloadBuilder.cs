/*
 * Builds the command control point payloads for basal delivery: writing and activating a basal
 * rate profile template, resetting template status, and setting or cancelling a temporary basal
 * rate. Every payload starts with a two-byte opcode from BitConverter in the machine's byte order,
 * followed by fields for that command. Writing a template and deactivating the active basal both
 * go through BuildSetActiveBasalPayload. Deactivation does this by writing a one-block template
 * with id 0x01.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    /// <inheritdoc/>
    public class BasalPayloadBuilder : IBasalPayloadBuilder
    {
        /// <summary>
        /// Splits the template's blocks into packets of up to three blocks each. Each packet holds
        /// the opcode, a flags byte, the template id, the 1-based index of its first block, and
        /// then each block's duration bytes followed by its rate bytes. The caller receives the
        /// packets in order and sends them that way.
        /// </summary>
        public IEnumerable<byte[]> BuildSetActiveBasalPayload(IDDTemplate template)
        {
            if (template == null || template?.Blocks == null)
            {
                throw new ArgumentNullException("Basal template and blocks cannot be null");
            }

            if (!template.Blocks.Any())
            {
                throw new ArgumentException("Basal template cannot have empty blocks");
            }

            var packets = new List<byte[]>();

            // The packet count comes from NumberOfBlocks, not from counting Blocks. For example, 5
            // blocks give Ceiling(5 / 3.0) = 2 packets.
            var createPacketCount = (int)Math.Ceiling(template.NumberOfBlocks / 3.0m);
            var blocksProcessed = 0;

            for (var i = 1; i <= createPacketCount; i++)
            {
                var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.WriteBasalRateProfileTemplate);

                byte flags = 0x00;

                // Bit 0x01 marks only the final packet.
                if (i == createPacketCount)
                {
                    flags |= 0x01;
                }

                var selectedBlocks = template.Blocks.Skip(blocksProcessed).Take(3);

                // Bits 0x02 and 0x04 say whether a second and a third block are present. For 5
                // blocks, the first packet holds blocks 1 to 3 with flags 0x06, and the final
                // packet holds blocks 4 and 5 with flags 0x01 | 0x02 = 0x03.
                switch (selectedBlocks.Count())
                {
                    case 2:
                        flags |= 0x02;
                        break;
                    case 3:
                        flags |= 0x02;
                        flags |= 0x04;
                        break;
                    default:
                        break;
                }

                // The third byte is blocksProcessed + 1, so the packets in the 5-block example
                // carry first-block indexes 1 and 4.
                var flagsPayload = new byte[] { flags, template.Id, (byte)(blocksProcessed + 1) };
                var blocksPayload = opcode.Concat(flagsPayload).ToArray();

                foreach (var b in selectedBlocks)
                {
                    // Each block adds its duration bytes and then its rate bytes, at the sizes of
                    // those property types.
                    var duration = BitConverter.GetBytes(b.Duration);
                    var rate = BitConverter.GetBytes(b.Rate);
                    var block = duration.Concat(rate).ToArray();

                    blocksPayload = blocksPayload.Concat(block).ToArray();
                }

                packets.Add(blocksPayload);
                // The offset always advances by 3. A short last packet causes no problem because
                // the loop ends after it.
                blocksProcessed += 3;
            }
            return packets;
        }

        /// <inheritdoc/>
        public byte[] BuildActivateBasalPayload()
        {
            byte flags = 0x01;
            byte templateIndex = 0x01;

            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.ActivateProfileTemplates);
            var buildPayload = new byte[] { flags, templateIndex };

            return opcode.Concat(buildPayload).ToArray();
        }

        /// <inheritdoc/>
        public byte[] BuildResetBasalPayload()
        {
            byte flags = 0x01;
            byte templateIndex = 0x01; // set to global template

            var opcode = BitConverter.GetBytes((UInt16)CCPOpCode.ResetTemplateStatus);
            var buildPayload = new byte[] { flags, templateIndex };

            return opcode.Concat(buildPayload).ToArray();
        }

        /// <inheritdoc/>
        public IEnumerable<byte[]> BuildWriteBasalPayload(IDDTemplate template)
        {
            // Writing a basal template uses exactly the same packet layout as setting the active
            // one.
            return BuildSetActiveBasalPayload(template);
        }

        /// <inheritdoc/>
        public IEnumerable<byte[]> BuildDeactivateActiveBasalPayload()
        {
            // A single block whose constructor values stand as written. Because there is one
            // block, the result is one packet with flags 0x01, template id 0x01 and block index 1.
            var oneBasalBlockDeactivate24 = new List<BasalTimeBlock>
            {
                new BasalTimeBlock(1440,0,100,10, 60, 1440)
            };

            var emptyGlobalTemplate = new IDDTemplate(0x01, oneBasalBlockDeactivate24);

            return BuildSetActiveBasalPayload(emptyGlobalTemplate);
        }

        /// <inheritdoc/>
        public byte[] BuildSetTemporaryBasalPayload(IIDDTemporaryBasalConfig config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("Temp basal configuration must not be null");
            }

            var adjustment = GetAdjustment(config);

            // Payload layout: the opcode, then a zero byte, then the value type byte, then the
            // bytes of Value and Duration at the sizes of their types.
            var opcode = BitConverter.GetBytes((ushort)CCPOpCode.SetTbrAdjustment);
            var placeholder = new byte[] { 0 };
            var buildFlags = new byte[] { (byte)adjustment.ValueType };

            var rate = BitConverter.GetBytes(adjustment.Value);
            var duration = BitConverter.GetBytes(adjustment.Duration);

            var payload = opcode
                .Concat(placeholder)
                .Concat(buildFlags)
                .Concat(rate)
                .Concat(duration);

            return payload.ToArray();
        }

        public byte[] BuildCancelTemporaryBasalPayload()
        {
            var opcode = BitConverter.GetBytes((ushort)CCPOpCode.CancelTbrAdjustment);

            return opcode;
        }

        /// <summary>
        /// Maps the caller's configuration onto a TBRAdjustment. Flag 0x02 is always set, and 0x04
        /// is added only when OverrideCurrentTBR is true. A closed-loop CGM source selects the
        /// artificial pancreas context, and every other source selects remote control. Percentage
        /// values become relative, and any other value type becomes absolute.
        /// BuildSetTemporaryBasalPayload reads only ValueType, Value and Duration from the result.
        /// </summary>
        public TBRAdjustment GetAdjustment(IIDDTemporaryBasalConfig config)
        {
            var adjustment = new TBRAdjustment();
            adjustment.Flags |= 0x02;

            if (config.Source == IDDBasalSetSource.ClosedLoopCGM)
            {
                adjustment.Context = BasalDeliveryContext.ArtificialPancreasController;
            }
            else
            {
                adjustment.Context = BasalDeliveryContext.RemoteControl;
            }

            if (config.ValueType == IDDBasalValueType.Percentage)
            {
                // relative
                adjustment.ValueType = TBRValueType.Relative;
            }
            else
            {
                // absolute
                adjustment.ValueType = TBRValueType.Absolute;
            }

            if (config.OverrideCurrentTBR)
                adjustment.Flags |= 0x04;

            adjustment.Value = config.Value;
            adjustment.Duration = config.Duration;

            return adjustment;
        }
    }
}
