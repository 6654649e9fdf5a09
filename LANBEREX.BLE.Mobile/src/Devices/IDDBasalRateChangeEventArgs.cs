/*
 * Event data raised by BasalRateChangeMonitor: the decoded rate, the TBR flag and the outcome
 * status; the rate is 0 on errors.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDBasalRateChangeEventArgs : IDDEventArgsBase
    {
        public decimal RateValue { get; set; }
        public bool IsTBRActive { get; set; }
        public IDDControllerStatus Status { get; set; }
    }
}
