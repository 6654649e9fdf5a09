/*
 * Stored missed-bolus reminder: an id, enabled and one-time flags, a name, a set of days, start
 * and end times, and when it was last raised. Construction follows BolusReminderList with a
 * different prefix.
 */
using System;

namespace LANBEREX.Docstore.Models.Zodiac.Bolus.Reminders
{
    public class MissedBolusReminder : DocBaseModel
    {
        public const string IdPrefix = "mbr";

        private IdmUser _user;

        public MissedBolusReminder() : base()
        {
        }

        public MissedBolusReminder(IdmUser user) : base()
        {
            _user = user ?? throw new ArgumentNullException(nameof(user));
            Id = CreateId(user.Id);
            SubjectId = user.Id;
        }

        /// <summary>
        /// Like BolusReminderList.CreateId, a null user id gives an empty user segment rather than
        /// an error.
        /// </summary>
        public static string CreateId(string userId)
        {
            return $"{IdPrefix}{IdSeparator}{IdSeparator}{userId}{IdSeparator}{Guid.NewGuid().ToString()}";
        }

        public new Guid ReminderId { get; set; }
        public new bool Enabled { get; set; }
        public new bool OneTime { get; set; }
        public new string Name { get; set; }
        public new ZackDayOfWeek Days { get; set; }
        public DateTimeOffset Start { get; set; }
        public DateTimeOffset End { get; set; }
        /// <summary>
        /// Nullable, unlike Start and End.
        /// </summary>
        public DateTimeOffset? LastRaised { get; set; }
    }
}
