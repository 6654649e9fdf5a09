using System;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
    /// ByteSize - 0x3 (typically BE encoding)
    /// Remote -> Mobile
    /// 
    /// Structure:
    /// . Flags           - 8 to 0 bit set for isLastTimeBlock.  MSB reserved for future
    /// . Template Number - Number
    /// . TimeBlockNumberBeingRespondedTo - Number mapped to the operand write response is for
    public class IddBasalWriteResponse
    {
        public const int BasalWritieReponseOperandSize = 3;
        public byte[] Operand { get; private set; }
        public byte Flags { get; set; }
        public bool IsTransactionCompleted { get; set; } = false;
        public byte TemplateNumber { get; set; }
        public byte FirstTimeBlockNumberIndex { get; set; }

        public IddBasalWriteResponse()
        {

        }

        /// <summary>
        /// Throws on null; a wrong length leaves Operand null and all fields zero.
        /// </summary>
        public IddBasalWriteResponse(byte[] operand)
        {
            if (operand.Length == BasalWritieReponseOperandSize)
            {
                Operand = operand;
                Flags = operand[0];
                TemplateNumber = operand[1];
                FirstTimeBlockNumberIndex = operand[2];
                // Bit 0 of the flags marks that the pump has completed the transaction.
                IsTransactionCompleted = (Flags & 0x1) == 1;
            }
        }

        /// <summary>
        /// Generates the required payload bytes for a server data response.
        /// </summary>
        public byte[] GetBytes()
        {
            // Sends the three fields in the order they are read, so a decoded response encodes
            // back to the same bytes.
            return new[] { Flags }.Concat(new[] { TemplateNumber }).Concat(new[] { FirstTimeBlockNumberIndex }).ToArray();
        }
    }
}
