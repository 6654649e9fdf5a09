/*
 * Decodes an eight-byte payload into two unsigned 32-bit totals in machine byte order: bolus
 * delivered from bytes 0-3 and basal delivered from bytes 4-7. Any other length leaves both at
 * zero.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
    public class DeliveredInsulinResponse
    {
        public readonly int ByteSize = 8;
        public UInt32 BolusAmountDelivered { get; set; }
        public UInt32 BasalAmountDelivered { get; set; }
        public byte[] RawBytes { get; set; }

        public DeliveredInsulinResponse(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data argument cannot be null");

            RawBytes = data;
            if (data.Length == ByteSize)
            {
                BolusAmountDelivered = BitConverter.ToUInt32(data, 0);
                BasalAmountDelivered = BitConverter.ToUInt32(data, 4);
            }
        }
    }
}
