using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// Basal rate flags.
    /// </summary>
    [Flags]
    public enum BasalTemplateFlags:byte
    {
        /// <summary>
        /// End of all transactions on this template.
        /// </summary>
        EndTransation = 0x1,

        /// <summary>
        /// Second time block is present or not.
        /// </summary>
        SecondTimeBlockPresent = 0x2,
        /// <summary>
        /// Third timeBlock is present or not.
        /// </summary>
        ThirdTimeBlockPresent = 0x4,
    }
}
