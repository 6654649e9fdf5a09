/*
 * Event data for a system fault: the fault kind, the annunciation type and the full annunciation
 * details.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDSystemFaultEventArgs : IDDEventArgsBase
    {
        public IDDSystemFaultType Fault { get; set; }
        public IDDAnnunciationType Type { get; set; }
        public IDDAnnunciationEventArgs Details { get; set; }
    }
}
