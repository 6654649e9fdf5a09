/*
 * Event data with reservoir and delivery figures: units requested, delivered, total delivered and
 * remaining.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDReservoirStatusEventArgs : IDDEventArgsBase
    {
        public double UnitsRequested { get; set; }
        public double UnitsDelivered { get; set; }
        public double TotalDelivered { get; set; }
        public double Remaining { get; set; }
    }
}
