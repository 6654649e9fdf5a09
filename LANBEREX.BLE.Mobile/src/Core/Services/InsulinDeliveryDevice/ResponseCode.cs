/*
 * Holds a request opcode and a one-byte value, packed as three bytes: the opcode in platform byte
 * order, then the value.
 */
using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
    public class ResponseCode
    {
        public ushort RequestOpCode { get; set; }

        public byte Value { get; set; }

        public const int PayloadSizeBytes = 3;

        public byte[] RawBytes { get; }

        public ResponseCode(ushort requestOpCode = 0x00, byte value = 0x00)
        {
            RequestOpCode = requestOpCode;
            Value = value;
            byte[] first = BitConverter.GetBytes(RequestOpCode);
            // For example, on a little-endian platform opcode 0x1234 with value 0x05 packs to 34
            // 12 05.
            RawBytes = first.Concat(new byte[] { Value }).ToArray();
        }

        public ResponseCode(byte[] operandBytes)
        {
            if (operandBytes == null)
            {
                throw new ArgumentNullException($"data argument cannot be null");
            }

            RawBytes = operandBytes;

            // Any other length keeps the raw bytes but leaves RequestOpCode and Value at zero.
            if (operandBytes.Length == PayloadSizeBytes)
            {
                RequestOpCode = BitConverter.ToUInt16(operandBytes, 0);
                Value = operandBytes[2];
            }
        }

        /// <summary>
        /// Rebuilt from the current properties, so the result can differ from RawBytes.
        /// </summary>
        public byte[] GetBytes()
        {
            return BitConverter.GetBytes(RequestOpCode).Concat(new byte[] { Value }).ToArray();
        }
    }
}
