/*
 * Activity event recording that the basal or bolus presets as a whole were switched on or off. Two
 * public factories each pick the kind constant and pass the enabled flag to one private builder.
 * That builder leaves the timestamp and serial numbers unset.
 */
using Newtonsoft.Json;
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class PresetToggledActivity : ActivityEvent
    {
        /// <summary>
        /// These have the same literal values as the constants in PresetStatusActivity but are
        /// declared separately, so changing one set does not change the other.
        /// </summary>
        public const string BasalType = "Basal";
        public const string BolusType = "Bolus";

        [JsonProperty(PropertyName = "PresetType")]
        public string PresetType { get; set; }
        [JsonProperty(PropertyName = "IsPresetEnabled")]
        public bool IsPresetEnabled { get; set; }

        /// <summary>
        /// Sets only PresetType and IsPresetEnabled; for example,
        /// BolusActivityForEnabledState(false) yields PresetType "Bolus" with the flag false.
        /// </summary>
        private static PresetToggledActivity ActivityTypeAndEnabledState(string Type, bool IsPresetEnabled)
        {
            PresetToggledActivity activity = new PresetToggledActivity();
            activity.PresetType = Type;
            activity.IsPresetEnabled = IsPresetEnabled;
            return activity;
        }
        public static PresetToggledActivity BasalActivityForEnabledState(bool IsPresetEnabled)
        {
            return ActivityTypeAndEnabledState(BasalType, IsPresetEnabled);
        }
        public static PresetToggledActivity BolusActivityForEnabledState(bool IsPresetEnabled)
        {
            return ActivityTypeAndEnabledState(BolusType, IsPresetEnabled);
        }
    }
}
