using System;

using LANBEREX.BLE.Mobile.Core.Services;
namespace LANBEREX.BLE.Mobile.Devices
{
    /// <summary>
    /// Parses the three-byte operand of a basal template write response.
    /// </summary>
    public class IDDBasalWriteResponse : EventArgs
    {
        /// <summary>
        /// The basal write reponse operand size(byte count).
        /// </summary>
        public const int BasalWritieReponseOperandSize = 3;
        /// <summary>
        /// Gets the op code.
        /// </summary>
        /// <value>The op code.</value>
        public CCPOpCode OpCode { get; private set; }
        /// <summary>
        /// Gets the operand of the original command.
        /// </summary>
        /// <value>The operand.</value>
        public byte[] Operand { get; private set; }
        /// <summary>
        /// Gets the flags.
        /// </summary>
        /// <value>The flags.</value>
        public byte Flags { get; private set; }
        /// <summary>
        /// Gets a value indicating whether this <see cref="IDDBasalWriteResponse"/> end transaction.
        /// </summary>
        /// <value><c>true</c> if end transaction; otherwise, <c>false</c>.</value>
        public bool EndTransaction { get; private set; }
        /// <summary>
        /// Stays 0 along with the other parsed fields when the operand size differs.
        /// </summary>
        public byte TemplateNumber { get; private set; }
        public byte FirstTimeBlockNumberIndex { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="IDDBasalWriteResponse"/> class.
        /// </summary>
        /// <param name="opCode">Op code.</param>
        /// <param name="operand">Operand.</param>
        public IDDBasalWriteResponse(CCPOpCode opCode, byte[] operand)
        {
            this.OpCode = opCode;
            // Any other length leaves Operand null and all fields at defaults, so EndTransaction
            // reads false; a null operand throws.
            if (operand.Length == BasalWritieReponseOperandSize)
            {
                Operand = operand;
                Flags = operand[0];
                TemplateNumber = operand[1];
                FirstTimeBlockNumberIndex = operand[2];
                // Bit 0 of the flags byte marks the end of the transaction.
                EndTransaction = ((this.Flags & 0x01) == 0x01);
            }
        }
    }
}
