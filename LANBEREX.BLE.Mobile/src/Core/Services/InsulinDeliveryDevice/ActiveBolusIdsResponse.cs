/*
 * Decodes a payload of one to three bytes that holds an active bolus count and, when the count is
 * non-zero, a bolus id.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
    public class ActiveBolusIdsResponse
    {
        public readonly int MinByteSize = 1;
        public readonly int MaxByteSize = 3;

        public byte NumberOfActive { get; set; }
        public UInt16 BolusId { get; set; }
        public byte[] RawBytes { get; set; }

        public ActiveBolusIdsResponse(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data argument cannot be null");

            RawBytes = data;
            if (data.Length >= MinByteSize && data.Length <= MaxByteSize)
            {
                NumberOfActive = data[0];
                // The id is read only from a full three-byte payload; a non-zero count in a
                // shorter payload leaves BolusId at 0.
                if(NumberOfActive > 0 && data.Length == MaxByteSize)
                {
                    BolusId = BitConverter.ToUInt16(data, 1);
                }
            }
        }
    }
}
