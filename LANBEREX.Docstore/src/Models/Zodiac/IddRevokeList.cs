/*
 * A document holding revoked serial-number ranges. CreateId returns "rvl", four dots and a new
 * GUID, so every call gives a different ID.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac
{
    public class IddRevokeList : DocBaseModel
    {
        public const string IdPrefix = "rvl";

        [JsonProperty("revokedRanges")]
        public List<SerialNumberRange> RevokedRanges { get; set; }

        public static string CreateId()
        {
            return $"{IdPrefix}....{Guid.NewGuid()}";
        }
    }
}
