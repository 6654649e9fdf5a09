/*
 * Wraps an active bolus delivery response in a report that reuses its raw bytes as Data; a null
 * response fails before the base null check runs.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class IddActiveBolusDeliveryReport : IddRequestReport
    {
        public ActiveBolusDeliveryResponse BolusDelivery { get; set; }

        public IddActiveBolusDeliveryReport(ActiveBolusDeliveryResponse bolusDelivery, IddOperationStatus status) : base(status, bolusDelivery.RawBytes)
        {
            BolusDelivery = bolusDelivery;
        }
    }
}
