/*
 * Copies the daily bolus, basal and combined insulin sums from a TotalDailyInsulinStatusReport
 * into a JSON-serializable object, with fixed dotted key names.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    using System;
    using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
    using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
    using Newtonsoft.Json;

    /// <summary>
    /// This holds the sum of all insulin delivery for the day. This is used to relay
    /// insulin delivery details to Observing systems.
    /// </summary>
    public class IddTotalDailyInsulinStatus
    {
        public IddTotalDailyInsulinStatus()
        {
        }

        public IddTotalDailyInsulinStatus(TotalDailyInsulinStatusReport report)
        {
            // A null report throws an explicit NullReferenceException with a message rather than
            // failing on first access.
            if (report == null)
            {
                throw new NullReferenceException("Report Cannot Be Null");
            }

            // Sums are copied only when the operation completed; otherwise all three stay 0, the
            // same as with the parameterless constructor.
            if (report.OperationStatus == IddOperationStatus.OperationComplete)
            {
                var dailyInsulin = report.DailyInsulin;
                SumOfBolusDelivered = dailyInsulin.SumOfBolusDelivered;
                SumOfBasalDelivered = dailyInsulin.SumOfBasalDelivered;
                SumOfBolusAndBasalDelivered = dailyInsulin.SumOfBolusAndBasalDelivered;
            }
        }

        /// <summary>
        /// Serialized under the "totalDailyInsulinStatus." prefixed key, independent of the
        /// property name.
        /// </summary>
        [JsonProperty(PropertyName = "totalDailyInsulinStatus.sumOfBolusDelivered")]
        public ushort SumOfBolusDelivered { get; set; }

        [JsonProperty(PropertyName = "totalDailyInsulinStatus.sumOfBasalDelivered")]
        public ushort SumOfBasalDelivered { get; set; }

        [JsonProperty(PropertyName = "totalDailyInsulinStatus.sumOfBolusAndBasalDelivered")]
        public ushort SumOfBolusAndBasalDelivered { get; set; }
    }
}
