using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// A basal template made of an id and the time blocks written to the pump for it.
    /// </summary>
    public class IDDTemplate
    {
        /// <summary>
        /// template id - ushort. 0x01-0x10 reserved, 0x11 - 0xff user defined
        /// </summary>
        public byte Id { get; set; }

        /// <summary>
        /// number of time blocks (up to 24)
        /// </summary>
        public List<BasalTimeBlock> Blocks { get; set; }

        /// <summary>
        /// Number og Time Block(s)
        /// </summary>
        public int NumberOfBlocks { get => Blocks.Count; }


        /// <summary>
        /// Defines wheter the current Time Blocks of this template should be written in a single or multi write operation.
        /// </summary>
        public bool IsMultiWrite { get => Blocks.Count > 3; }

        /// <summary>
        /// This property will be set to the last completed write operation, if true - no additional operations to be performed.
        /// </summary>
        public bool IsDone { get; set; } = false;

        /// <summary>
        /// Defines the position index of the first timeblock within the list of Blocks.
        /// </summary>
        public byte FirstTimeBlockIndex { get; set; } = 1;

        public string ProgramId { get; set; }

        /// <summary>
        /// Create new IDDTerimplae with provided template number
        /// </summary>
        /// <param name="templateNumber">Reserved 0x01 to 0x10, User specific 0x11 - 0xFF, Unknown = 0x0</param>
        public IDDTemplate(byte templateNumber, List<BasalTimeBlock> blocks)
        {
            Blocks = blocks;
            Id = templateNumber;
        }

        public IDDTemplate(byte templateNumber, List<BasalTimeBlock> blocks, string externalIdentifier)
        {
            Blocks = blocks;
            Id = templateNumber;
            ProgramId = externalIdentifier;
        }

        public IDDTemplate(byte templateNumber)
        {
            Blocks = new List<BasalTimeBlock>();
            Id = templateNumber;
        }

    }
}
