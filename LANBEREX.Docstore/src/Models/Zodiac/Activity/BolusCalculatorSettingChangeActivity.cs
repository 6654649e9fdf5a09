/*
 * Activity event that captures a snapshot of the bolus calculator settings: target and minimum
 * glucose, insulin-to-carb ratios, correction factors and insulin action duration, along with a
 * change kind. The static factory copies each field from a BolusCalculatorSettingData, so the
 * event and the settings object share the same list and object references. Editing a list on one
 * therefore shows through the other.
 */
using System.Collections.Generic;
using LANBEREX.Docstore.Models.Zodiac.BLE;
using Newtonsoft.Json;
using LANBEREX.Docstore.Models.Zodiac.Bolus;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class BolusCalculatorSettingChangeActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "TargetBgData")]
        public List<TargetBG> TargetBgData { get; set; }
        [JsonProperty(PropertyName = "MinimumBgData")]
        public MinimumBG MinimumBgData { get; set; }
        [JsonProperty(PropertyName = "InsulinToCarbRatioData")]
        public List<InsulinToCarbRatio> InsulinToCarbRatioData { get; set; }
        [JsonProperty(PropertyName = "CorrectionFactorData")]
        public List<CorrectionFactor> CorrectionFactorData { get; set; }
        [JsonProperty(PropertyName = "DurationOfInsulinActionData")]
        public DurationOfInsulinAction DurationOfInsulinActionData { get; set; }
        [JsonProperty(PropertyName = "ChangeType")]
        public BolusCalculatorChangeType ChangeType { get; set; }

        /// <summary>
        /// Throws NullReferenceException when settingData is null. Timestamp and the serial numbers
        /// are not filled here, so they keep their default values unless they are set on the
        /// returned object.
        /// </summary>
        public static BolusCalculatorSettingChangeActivity ActivityForSettingsData(BolusCalculatorSettingData settingData, BolusCalculatorChangeType changeType)
        {
            return new BolusCalculatorSettingChangeActivity
            {
                TargetBgData = settingData.TargetBgData,
                MinimumBgData = settingData.MinimumBgData,
                InsulinToCarbRatioData = settingData.InsulinToCarbRatioData,
                CorrectionFactorData = settingData.CorrectionFactorData,
                DurationOfInsulinActionData = settingData.DurationOfInsulinActionData,
                ChangeType = changeType
            };
        }
    }
}
