/*
 * Wraps changed status flags with a status and raw bytes. Null data is rejected by the base before
 * null flags are checked, and each throws ArgumentNullException.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class StatusFlagsChangeReport : IddRequestReport
    {
        public IddStatusFlagsChanged Flags { get; set; }

        public StatusFlagsChangeReport(IddStatusFlagsChanged flags, IddOperationStatus type, byte[] data)
          : base(type, data)
        {
            if (flags == null)
            {
                throw new ArgumentNullException($"{this}: flags null");
            }
            Flags = flags;
        }
    }
}
