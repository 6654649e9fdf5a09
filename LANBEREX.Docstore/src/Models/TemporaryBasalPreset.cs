/*
 * Adds a name and a duration to a temporary basal so that the setting can be saved as a reusable
 * preset.
 */
using System;

namespace LANBEREX.Docstore.Models
{
    public class TemporaryBasalPreset : TemporaryBasal
    {
        public TemporaryBasalPreset() { }

        public TemporaryBasalPreset(IdmUser user) : base(user) { }

        /// <summary>
        /// Chains to the user-only constructor, so a null user throws ArgumentNullException and the
        /// id and subject are set before the preset fields are filled.
        /// </summary>
        public TemporaryBasalPreset(IdmUser user, string name, TimeSpan duration, int? percentage, decimal? flatRate)
            :this(user)
        {
            this.Name = name;
            this.Duration = duration;
            this.Percentage = percentage;
            this.FlatRate = flatRate;
        }

        public string Name { get; set; }

        public TimeSpan Duration { get; set; }
    }
}
