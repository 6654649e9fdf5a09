/*
 * Event data that adds a basal IDDTemplate to the inherited controller action.
 */
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDBasalEventArgs : IDDEventArgsBase
    {
        public IDDTemplate Template { get; set; }
    }
}
