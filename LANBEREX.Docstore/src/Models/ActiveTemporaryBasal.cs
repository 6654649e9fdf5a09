/*
 * Turns a temporary basal, or a saved preset, into one running against a basal program, adding
 * start and expiration times. Both constructors copy the id, percentage and flat rate and set
 * IsTemplate to true.
 */
namespace LANBEREX.Docstore.Models
{
    using System;

    public class ActiveTemporaryBasal : TemporaryBasal
    {
        public ActiveTemporaryBasal()
        {
        }

        public ActiveTemporaryBasal(IdmUser user, TemporaryBasal temporaryBasal, DateTimeOffset startTime, DateTimeOffset expiration, string basalProgramId)
     : base(user)
        {
            this.Id = temporaryBasal.Id;
            this.Percentage = temporaryBasal.Percentage;
            this.FlatRate = temporaryBasal.FlatRate;
            this.StartTime = startTime;
            this.Expiration = expiration;
            this.IsTemplate = true;
            this.BasalProgramId = basalProgramId;
        }

        /// <summary>
        /// The window starts at the current local time and lasts for the preset's Duration. For
        /// example, a 2-hour preset started at 10:00 expires at 12:00. Only this path records
        /// PresetId.
        /// </summary>
        public ActiveTemporaryBasal(IdmUser user, TemporaryBasalPreset temporaryBasalPreset, string basalProgramId)
        : base(user)
        {
            var now = DateTimeOffset.Now;
            this.Id = temporaryBasalPreset.Id;
            this.Percentage = temporaryBasalPreset.Percentage;
            this.FlatRate = temporaryBasalPreset.FlatRate;
            this.StartTime = now;
            this.Expiration = now.Add(temporaryBasalPreset.Duration);
            this.IsTemplate = true;
            this.BasalProgramId = basalProgramId;
            this.PresetId = temporaryBasalPreset.Id;
        }

        public bool IsTemplate { get; set; }

        public DateTimeOffset StartTime { get; set; }

        public DateTimeOffset Expiration { get; set; }

        public string BasalProgramId { get; set; }

        public string PresetId { get; set; }
    }
}
