/*
 * TBR monitor event data that adds a TBRMonitorEventType to the inherited controller action.
 */
using System;
namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDTBRMonitorEventArgs : IDDEventArgsBase
    {
        public TBRMonitorEventType Type { get; set; }
    }
}
