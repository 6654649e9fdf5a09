/*
 * Converts between a five-byte status payload and typed fields: therapy state, operational state,
 * a two-byte reservoir value and a flag byte. One constructor builds RawBytes from the given
 * values through GetBytes. The other keeps the received bytes and decodes them only when the
 * payload is exactly five bytes long.
 */
using System;
using System.Linq;

using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class IddStatusUpdate
    {
        public const int PayloadSizeBytes = 5;
        public IDDTherapyControlState TherapyState { get; set; }
        public IddOperationalState OperationalState { get; set; }
        public UInt16 ReserviorRemaining { get; set; }
        public byte Flags { get; set; }
        public byte[] RawBytes { get; set; }

        public IddStatusUpdate(IDDTherapyControlState therapyState = IDDTherapyControlState.Undetermined, IddOperationalState operationalState = IddOperationalState.Null, UInt16 unitsRemaining = 0, byte flags = 0)
        {
            TherapyState = therapyState;
            OperationalState = operationalState;
            ReserviorRemaining = unitsRemaining;
            Flags = flags;
            RawBytes = GetBytes();
        }

        public IddStatusUpdate(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data argument cannot be null");

            RawBytes = data;
            // For any other length, the states, reservoir and flags stay zero, while RawBytes
            // still holds the data.
            if (data.Length == PayloadSizeBytes)
            {
                TherapyState = (IDDTherapyControlState)data[0];
                OperationalState = (IddOperationalState)data[1];
                ReserviorRemaining = BitConverter.ToUInt16(data, 2);
                Flags = data[4];
            }
            else
            {
                BleLogger.Debug($"Not valid payload size: {data.Length} bytes");
            }
        }

        public byte[] GetBytes()
        {
            byte[] therapy = new[] { (byte)TherapyState };
            byte[] operational = new[] { (byte)OperationalState };
            byte[] reservoir = BitConverter.GetBytes(ReserviorRemaining);
            byte[] flags = new[] { Flags };

            // The order is therapy, operational, two reservoir bytes in machine byte order, then
            // flags. For example, a reservoir value of 300 on a little-endian host gives 2C 01.
            return therapy.Concat(operational).Concat(reservoir).Concat(flags).ToArray();
        }
    }
}
