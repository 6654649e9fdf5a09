/*
 * Decodes an active basal rate delivery payload of 4 to 13 bytes. The template number and a
 * two-byte current config value are always read. The TBR fields are read only when bit 0 of the
 * first byte is set and the payload is the full 13 bytes. Any other length leaves every field at
 * its default.
 */
using System;
using System.Collections;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
    public class ActiveBasalRateDeliveryResponse
    {
        public const int MinByteSize = 4;
        public const int MaxByteSize = 13;
        public byte Flags { get; set; }
        public byte TemplateNumber { get; set; }
        public UInt16 CurrentConfigValue { get; set; }
        public TBRValueType TBRValueType { get; set; }
        public UInt16 TBRAdjustmentValue { get; set; }
        public UInt16 TBRDurationProgrammed { get; set; }
        public UInt16 TBRDurationRemaining { get; set; }
        public byte TBRTemplateNumber { get; set; }
        public BasalDeliveryContext BasalContext { get; set; }
        public byte[] RawBytes { get; set; }

        public ActiveBasalRateDeliveryResponse(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data argument cannot be null");

            RawBytes = data;
            if (data.Length >= MinByteSize && data.Length <= MaxByteSize)
            {
                // BitArray indexes bits from the least significant, so flags[0] is the 0x01 bit,
                // flags[1] is 0x02 and flags[2] is 0x04.
                var flags = new BitArray(new byte[] { data[0] }); //refenece Bluetooth Core Spec for value assignment
                TemplateNumber = data[1];
                CurrentConfigValue = BitConverter.ToUInt16(data, 2);

//xamarin xcode does not seem to compile contiguous statements
#pragma warning disable
                if (flags[0] && data.Length == MaxByteSize) // T0
                {
                    // Flags is assigned only on this path. A short payload, or one with bit 0
                    // clear, leaves Flags at 0 even though data[0] was read.
                    Flags = data[0];
                    TBRValueType = (TBRValueType)data[4];
                    TBRAdjustmentValue = BitConverter.ToUInt16(data, 5);
                    TBRDurationProgrammed = BitConverter.ToUInt16(data, 7);
                    TBRDurationRemaining = BitConverter.ToUInt16(data, 9);

                    // Bytes 11 and 12 exist in every 13-byte payload, but each is decoded only
                    // when its flag bit is set; otherwise the property stays 0.
                    if (flags[1])
                    {
                        TBRTemplateNumber = data[11];
                    }

                    if (flags[2])
                    {
                        BasalContext = (BasalDeliveryContext)data[12];
                    }
                }
#pragma warning restore
            }
        }
    }
}
