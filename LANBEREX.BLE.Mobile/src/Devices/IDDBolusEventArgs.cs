/*
 * Event data that adds an integer bolus Id to the inherited controller action.
 */
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDBolusEventArgs : IDDEventArgsBase
    {
        public int Id { get; set; }
    }
}
