/*
 * Per-user document holding three on/off flags for temporary basal rates, with an ID built from
 * the user ID.
 */
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Models.Zodiac
{
    public class TemporaryBasalRatePreferences : DocBaseModel
    {
        public const string IdPrefix = "tbp";

        public bool IsEnabled { get; set; }

        public bool HasFlatRateEnabled { get; set; }

        public bool HasPercentageEnabled { get; set; }

        public static string CreateId(string userId)
        {
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }

            // IdSeparator is appended after the user ID, so the ID is "tbp..", then userId, then
            // IdSeparator.
            return $"{IdPrefix}..{userId}{IdSeparator}";
        }
    }
}
