/*
 * Event data for one annunciation: flags, instance id, type code, status byte and an array of
 * auxiliary values.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class IDDAnnunciationEventArgs : EventArgs
    {
        public byte Flags { get; set; }
        
        public ushort InstanceId { get; set; }

        public ushort Type { get; set; }

        public byte Status { get; set; }

        public ushort[] AuxFields { get; set; }
    }
}
