/*
 * Stored per-user bolus preset settings: an enabled flag and the list of presets.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models.Zodiac.Bolus
{
    public class BolusPresetSettings : DocBaseModel
    {
        public const string IdPrefix = "bps";

        public static string CreateId(string userId)
        {
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }
            // Contains no GUID, so the same user id always yields the same Id, for example prefix,
            // empty segment, then the user id.
            return $"{IdPrefix}{IdSeparator}{IdSeparator}{userId}";
        }

        public bool IsEnabled { get; set; }
        public List<BolusPreset> Presets { get; set; }
    }
}
