/*
 * Activity event recording one sound or vibration setting change, as a property name and its new
 * value, both strings.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class SoundAndVibrationActivity : ActivityEvent
    {
        [JsonProperty(PropertyName = "ChangedValue")]
        public string ChangedValue { get; set; }

        [JsonProperty(PropertyName = "ChangedProperty")]
        public string ChangedProperty { get; set; }

        /// <summary>
        /// Each field holds its own name through nameof, for use as a ChangedProperty value.
        /// </summary>
        public static string IsVibrationOn = nameof(IsVibrationOn);
        public static string IsSoundOn = nameof(IsSoundOn);
        public static string VolumeLevel = nameof(VolumeLevel);
    }
}
