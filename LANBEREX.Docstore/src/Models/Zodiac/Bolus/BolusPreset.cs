/*
 * Stored bolus preset with a name and a dose. CreateId builds an Id from the prefix, an empty
 * segment, the user id and a fresh GUID, and rejects only a null user id.
 */
using System;

namespace LANBEREX.Docstore.Models.Zodiac.Bolus
{
    public class BolusPreset : DocBaseModel
    {
        public const string IdPrefix = "bpr";

        public static string CreateId(string userId)
        {
            // An empty string passes this check and produces an Id with an empty user segment.
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }

            return $"{IdPrefix}{IdSeparator}{IdSeparator}{userId}{IdSeparator}{Guid.NewGuid().ToString()}";
        }

        public string Name { get; set; }
        public decimal Dose { get; set; }
    }
}
