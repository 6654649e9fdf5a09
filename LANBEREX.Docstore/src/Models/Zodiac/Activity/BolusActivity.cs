/*
 * Activity event recording one bolus: the units given, the units requested, a name, cancelled and
 * calculated flags, optional carb grams, a blood glucose quantity and an interruption kind.
 */
using Newtonsoft.Json;
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    public class BolusActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "AdministeredUnits")]
        public decimal AdministeredUnits { get; set; }
        /// <summary>
        /// Null when no requested amount was recorded, whereas AdministeredUnits cannot be null and
        /// defaults to 0.
        /// </summary>
        [JsonProperty(PropertyName = "RequestedUnits")]
        public decimal? RequestedUnits { get; set; }
        [JsonProperty(PropertyName = "BolusName")]
        public string BolusName { get; set; }
        [JsonProperty(PropertyName = "IsCancelled")]
        public bool IsCancelled { get; set; }
        [JsonProperty(PropertyName = "IsCalculated")]
        public bool IsCalculated { get; set; }
        [JsonProperty(PropertyName = "CarbGrams")]
        public decimal? CarbGrams { get; set; }
        [JsonProperty(PropertyName = "BloodGlucoseLevel")]
        public BDQuantity BloodGlucoseLevel { get; set; }
        [JsonProperty(PropertyName = "InterruptionType")]
        public InterruptionType InterruptionType { get; set; }
    }
}
