/*
 * Decodes an annunciation payload of 6 to 16 bytes. It holds a flag byte, then, when bit 0 is set,
 * an instance id, type and status, followed by up to five optional two-byte auxiliary values.
 * AnnunciationAuxInfo holds those values and packs all five back into ten bytes, whichever ones
 * were present.
 */
using System;
using System.Collections;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
    public class AnnunciationAuxInfo
    {
        public bool IsAuxInfoPresent { get; set; }
        public UInt16 AuxInfo1 { get; set; }
        public UInt16 AuxInfo2 { get; set; }
        public UInt16 AuxInfo3 { get; set; }
        public UInt16 AuxInfo4 { get; set; }
        public UInt16 AuxInfo5 { get; set; }

        public byte[] GetBytes
        {
            // Always returns ten bytes, with absent values as zeros and each value in machine byte
            // order.
            get => BitConverter.GetBytes(AuxInfo1).Concat(BitConverter.GetBytes(AuxInfo2)).Concat(BitConverter.GetBytes(AuxInfo3)).Concat(BitConverter.GetBytes(AuxInfo4)).Concat(BitConverter.GetBytes(AuxInfo5)).ToArray();
        }
    }

    public class AnnunciationStatus
    {
        public const int MinByteSize = 6;
        public const int MaxByteSize = 16;
        public const int InfoByteSize = 2;

        public byte Flags { get; set; }
        public UInt16 InstanceId { get; set; }
        public UInt16 Type { get; set; }
        public byte Status { get; set; }
        public AnnunciationAuxInfo AuxInfo { get; set; }
        public byte[] RawBytes { get; set; }

        public AnnunciationStatus(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data argument cannot be null");

            RawBytes = data;
            if (data.Length >= MinByteSize && data.Length <= MaxByteSize)
            {
                AuxInfo = new AnnunciationAuxInfo();
                Flags = data[0];
                var flags = new BitArray(new byte[] { Flags });
                // Auxiliary values start at offset 6, after flags (1 byte), instance id (2), type
                // (2) and status (1).
                var nextIndex = MinByteSize;
                if (flags[0])
                {
                    InstanceId = BitConverter.ToUInt16(data, 1);
                    Type = BitConverter.ToUInt16(data, 3);
                    Status = data[5];

                    // Each aux value has a fixed slot, and nextIndex advances by two whether or
                    // not its bit is set. For example, flags 0x05 skip aux 1 and read aux 2 from
                    // bytes 8-9.
                    if (flags[1] && data.Length > nextIndex)
                    {
                        // Only bit 1 sets IsAuxInfoPresent; aux values 2 to 5 do not change it.
                        AuxInfo.IsAuxInfoPresent = true;
                        AuxInfo.AuxInfo1 = BitConverter.ToUInt16(data, nextIndex);
                    }
                    nextIndex += InfoByteSize;

                    if (flags[2] && data.Length > nextIndex)
                    {
                        AuxInfo.AuxInfo2 = BitConverter.ToUInt16(data, nextIndex);
                    }
                    nextIndex += InfoByteSize;


                    if (flags[3] && data.Length > nextIndex)
                    {
                        AuxInfo.AuxInfo3 = BitConverter.ToUInt16(data, nextIndex);
                    }
                    nextIndex += InfoByteSize;


                    if (flags[4] && data.Length > nextIndex)
                    {
                        AuxInfo.AuxInfo4 = BitConverter.ToUInt16(data, nextIndex);
                    }
                    nextIndex += InfoByteSize;


                    if (flags[5] && data.Length > nextIndex)
                    {
                        AuxInfo.AuxInfo5 = BitConverter.ToUInt16(data, nextIndex);
                    }
                }                
            }
        }

        public AnnunciationStatus()
        {
        }
    }
}
