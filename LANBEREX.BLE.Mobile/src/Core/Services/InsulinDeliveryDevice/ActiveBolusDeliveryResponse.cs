/*
 * Decodes a ten-byte active bolus payload into flags, bolus id, type, fast and extended amounts,
 * and duration. Any other length leaves every field at its default, with BolusType set to
 * Undetermined.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
    public class ActiveBolusDeliveryResponse
    {
        public const int ByteSize = 10;
        public byte Flags { get; set; }
        public UInt16 BolusId { get; set; }
        public BolusType BolusType { get; set; } = Services.BolusType.Undetermined;
        public UInt16 FastBolusAmount { get; set; }
        public UInt16 BolusExtendedAmount { get; set; }
        public UInt16 BolusDuration { get; set; }
        public byte[] RawBytes { get; set; }

        public ActiveBolusDeliveryResponse(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data argument cannot be null");

            RawBytes = data;
            if (data.Length == ByteSize)
            {
                Flags = data[0];
                // The two-byte fields are read in machine byte order at offsets 1, 4, 6 and 8,
                // with the type byte at offset 3.
                BolusId = BitConverter.ToUInt16(data, 1);
                BolusType = (BolusType)data[3];
                FastBolusAmount = BitConverter.ToUInt16(data, 4);
                BolusExtendedAmount = BitConverter.ToUInt16(data, 6);
                BolusDuration = BitConverter.ToUInt16(data, 8);
            }
        }

        public ActiveBolusDeliveryResponse()
        {
        }
    }
}
