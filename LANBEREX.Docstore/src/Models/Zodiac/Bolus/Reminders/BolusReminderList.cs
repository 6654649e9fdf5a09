/*
 * Stored list of missed-bolus reminders with an enabled flag. The user constructor rejects a null
 * user, then sets the Id from the prefix, the user id and a fresh GUID, and sets SubjectId from
 * the user id.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models.Zodiac.Bolus.Reminders
{
    public class BolusReminderList : DocBaseModel
    {
        public const string IdPrefix = "brl";

        private IdmUser _user;

        public BolusReminderList() : base()
        {
        }

        public BolusReminderList(IdmUser user) : base()
        {
            _user = user ?? throw new ArgumentNullException(nameof(user));
            Id = CreateId(user.Id);
            SubjectId = user.Id;
        }

        /// <summary>
        /// Does not check userId; a null value is interpolated as an empty string, which leaves an
        /// empty user segment.
        /// </summary>
        public static string CreateId(string userId)
        {
            return $"{IdPrefix}{IdSeparator}{IdSeparator}{userId}{IdSeparator}{Guid.NewGuid().ToString()}";
        }

        public bool IsEnabled { get; set; }
        public List<MissedBolusReminder> Reminders { get; set; }
    }
}
