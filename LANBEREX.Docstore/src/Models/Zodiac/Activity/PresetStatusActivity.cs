/*
 * Activity event for a change in the status of a basal or bolus preset, carrying the preset kind,
 * name, status and dose. Both public factories set the kind to the Basal or Bolus constant and
 * pass through one private builder.
 */
using Newtonsoft.Json;
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class PresetStatusActivity : ActivityEvent
    {
        public const string BasalType = "Basal";
        public const string BolusType = "Bolus";

        [JsonProperty(PropertyName = "PresetType")]
        public string PresetType { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "Status")]
        public PresetStatus Status { get; set; }
        [JsonProperty(PropertyName = "Dose")]
        public decimal Dose { get; set; }
        
        /// <summary>
        /// Fills only the four given fields. Timestamp and the serial numbers are left unset on the
        /// result.
        /// </summary>
        private static PresetStatusActivity ActivityForNameTypeAndStatus(string Name, string Type, PresetStatus Status, decimal Dose)
        {
            PresetStatusActivity activity = new PresetStatusActivity();
            activity.Name = Name;
            activity.PresetType = Type;
            activity.Status = Status;
            activity.Dose = Dose;
            return activity;
        }

        public static PresetStatusActivity BasalActivityForNameAndStatus(string Name, PresetStatus Status)
        {
            // Basal presets carry no dose here, so Dose is fixed at 0. A bolus with a zero dose
            // looks the same by dose alone, so PresetType is the only field that tells the two
            // apart.
            return ActivityForNameTypeAndStatus(Name, BasalType, Status, 0.0m);
        }
        public static PresetStatusActivity BolusActivityForNameAndStatus(string Name, PresetStatus Status, decimal Dose)
        {
            return ActivityForNameTypeAndStatus(Name, BolusType, Status, Dose);
        }
    }
}
