using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// An IDD control point message: a two-byte little-endian op code followed by an optional
    /// operand.
    /// </summary>
    public class ControlPointData
    {
        public const int OpCodeLengthBytes = 2;//opCode with little endian

        public UInt16 OpCode { get; set; }
        public byte[] Operand { get; set; }
        public byte[] RawBytes { get; set; }

        public ControlPointData(UInt16 opCode, byte[] operand = null)
        {
            OpCode = opCode;
            Operand = operand;
            var opCodeBytes = BitConverter.GetBytes(opCode);
            RawBytes = opCodeBytes;

            if (operand != null)
            {
                // RawBytes holds only the op code when there is no operand, e.g. op code 0x0F55
                // alone gives 0x55, 0x0F.
                RawBytes = opCodeBytes.Concat(operand).ToArray();                
            }
        }

        public ControlPointData(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data argument cannot be null");

            RawBytes = data;
            // Exactly two bytes, an op code with no operand, also takes this branch, so OpCode
            // is read and Operand is empty while RawBytes still holds the data.
            if (data.Length >= 2)
            {
                OpCode = BitConverter.ToUInt16(data, 0);
                Operand = new byte[data.Length - 2];
                Array.Copy(data, 2, Operand, 0, (data.Length - 2));
            }
        }

        public byte[] GetBytes()
        {
            // A null operand is written as nothing, so GetBytes never fails on an op-code-only
            // message.
            return BitConverter.GetBytes(OpCode).Concat(Operand ?? Array.Empty<byte>()).ToArray();
        }
    }
}
