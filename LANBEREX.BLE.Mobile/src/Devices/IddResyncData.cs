/*
 * Bundles the IDD characteristic results used for a resync into one JSON-serializable object:
 * basal and bolus deliveries, active bolus ids, daily totals, counter and status update.
 * Newtonsoft uses the JsonProperty names as the keys.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
    using Newtonsoft.Json;
    using LANBEREX.BLE.Mobile.Core.Services;

    /// <summary>
    /// This holds a collection of all relevant IDD Service characteristic responses. This is used to relay
    /// Insulin delivery details to observing systems allowing them to merge the data if needed.
    /// </summary>
    public class IddResyncData
    {
        /// <summary>
        /// Every property gets a fresh object, so none is null after construction even before any
        /// data is read.
        /// </summary>
        public IddResyncData()
        {
            ActiveBasalRateDelivery = new IddActiveBasalRateDelivery();
            DeliveredInsulin = new IddDeliveredInsulin();
            ActiveBolusDelivery = new IddActiveBolusDelivery();
            ActiveBolusIds = new IddActiveBolusIds();
            TotalDailyInsulinStatus = new IddTotalDailyInsulinStatus();
            Counter = new IddCounter();
            // Status starts as therapy Stop and operational Ready, with both numeric arguments 0,
            // until a real update replaces it.
            StatusUpdate = new IddStatusUpdate(IDDTherapyControlState.Stop,
                IddOperationalState.Ready, 0, 0);
        }

        /// <summary>
        /// Each key is prefixed with "iddResyncData.", so renaming a property does not change the
        /// serialized JSON.
        /// </summary>
        [JsonProperty(PropertyName = "iddResyncData.iddActiveBasalRateDelivery")]
        public IddActiveBasalRateDelivery ActiveBasalRateDelivery { get; set; }

        [JsonProperty(PropertyName = "iddResyncData.iddDeliveredInsulin")]
        public IddDeliveredInsulin DeliveredInsulin { get; set; }

        [JsonProperty(PropertyName = "iddResyncData.iddActiveBolusDelivery")]
        public IddActiveBolusDelivery ActiveBolusDelivery { get; set; }

        [JsonProperty(PropertyName = "iddResyncData.iddActiveBolusIds")]
        public IddActiveBolusIds ActiveBolusIds { get; set; }

        [JsonProperty(PropertyName = "iddResyncData.iddTotalDailyInsulinStatus")]
        public IddTotalDailyInsulinStatus TotalDailyInsulinStatus { get; set; }

        [JsonProperty(PropertyName = "iddResyncData.iddCounter")]
        public IddCounter Counter { get; set; }

        [JsonProperty(PropertyName = "iddResyncData.iddStatusUpdate")]
        public IddStatusUpdate StatusUpdate { get; set; }
    }
}
