/*
 * Parses a total daily insulin status payload into three 16-bit sums, read in platform byte order
 * at offsets 0, 2 and 4.
 */
using System;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
    public class TotalDailyInsulinStatusResponse
    {
        public readonly int ByteSize = 6;

        public ushort SumOfBolusDelivered { get; set; }

        public ushort SumOfBasalDelivered { get; set; }

        public ushort SumOfBolusAndBasalDelivered { get; set; }

        public byte[] RawBytes { get; set; }

        public TotalDailyInsulinStatusResponse(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException($"data argument cannot be null");
            }

            RawBytes = data;

            // Only an exact six-byte payload is parsed. Any other length keeps RawBytes and leaves
            // all three sums at zero.
            if (data.Length == ByteSize)
            {
                // For example, on a little-endian platform 0A 00 14 00 1E 00 yields 10, 20 and 30.
                SumOfBolusDelivered = BitConverter.ToUInt16(data, 0);
                SumOfBasalDelivered = BitConverter.ToUInt16(data, 2);
                SumOfBolusAndBasalDelivered = BitConverter.ToUInt16(data, 4);
            }
        }
    }
}
