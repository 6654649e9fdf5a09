using System;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Represents a time zone.  Serializes and deserializes easily.
    /// </summary>
    public class SmartTimeZoneInfo
    {
        /// <summary>
        /// Constructor for deserialization.
        /// </summary>
        public SmartTimeZoneInfo() { }

        /// <summary>
        /// Constructs a <see cref="SmartTimeZoneInfo"/> from a <see cref="TimeZoneInfo"/>.
        /// </summary>
        /// <param name="info">The <see cref="TimeZoneInfo"/> from which this object will be constructed.</param>
        /// <param name="now">The means by which to initialize the model's <see cref="UtcOffset"/> property.  Required since the offset is date-dependent.</param>
        public SmartTimeZoneInfo(TimeZoneInfo info, DateTime now)
        {
            DisplayName = info.DisplayName;
            DaylightName = info.DaylightName;
            StandardName = info.StandardName;
            SupportsDaylightSavingsTime = info.SupportsDaylightSavingTime;
            // The offset is taken for the given instant only, so two objects from the same zone
            // compare unequal when one instant falls in daylight time and the other does not.
            UtcOffset = info.GetUtcOffset(now);
        }

        /// <summary>
        /// The display name of the time zone.
        /// </summary>
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// The daylight name of the time zone.
        /// </summary>
        [JsonProperty("daylightName")]
        public string DaylightName { get; set; }

        /// <summary>
        /// The standard name of the time zone.
        /// </summary>
        [JsonProperty("standardName")]
        public string StandardName { get; set; }

        /// <summary>
        /// Whether daylight savings time is supported for the time zone.
        /// </summary>
        [JsonProperty("supportsDaylightSavingsTime")]
        public bool SupportsDaylightSavingsTime { get; set; }

        /// <summary>
        /// The UTC offset of the time zone.
        /// </summary>
        [JsonProperty("utcOffset")]
        public TimeSpan UtcOffset { get; set; }

        public override bool Equals(object obj)
        {
            if(obj == null)
            {
                return false;
            }
            if(ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact type check, so a subclass instance never equals a base instance even with
            // matching fields.
            if(obj.GetType() != typeof(SmartTimeZoneInfo))
            {
                return false;
            }
            return Equals((SmartTimeZoneInfo) obj);
        }

        public bool Equals(SmartTimeZoneInfo other)
        {
            if (other == null)
            {
                return false;
            }
            // Every field takes part, including the date-dependent offset; string comparison is
            // ordinal and case-sensitive.
            return DisplayName == other.DisplayName
                   && DaylightName == other.DaylightName
                   && StandardName == other.StandardName
                   && SupportsDaylightSavingsTime == other.SupportsDaylightSavingsTime
                   && UtcOffset == other.UtcOffset;
        }

#pragma warning disable S1206
        public override int GetHashCode()
        {
            // Combines the same fields that Equals compares, so equal instances hash alike.
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + (DisplayName != null ? DisplayName.GetHashCode() : 0);
                hash = hash * 23 + (DaylightName != null ? DaylightName.GetHashCode() : 0);
                hash = hash * 23 + (StandardName != null ? StandardName.GetHashCode() : 0);
                hash = hash * 23 + SupportsDaylightSavingsTime.GetHashCode();
                hash = hash * 23 + UtcOffset.GetHashCode();
                return hash;
            }
        }
#pragma warning restore S1206
    }
}
