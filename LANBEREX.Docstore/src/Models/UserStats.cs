/*
 * Per-user usage statistics document holding the launch count and time, read dates for terms and
 * privacy texts keyed by string, and the last active goal. Its ID is "sta.." plus the user ID. The
 * IdmUser constructor sets Id, UserId and SubjectId from the same user.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models
{
    public class UserStats : DocBaseModel
    {
        public const string IdPrefix = "sta";

        public static string CreateId(IdmUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return CreateId(user.Id);
        }

        public static string CreateId(string userId)
        {
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }

            return $"{IdPrefix}..{userId}";
        }

        /// <summary>
        /// Recognizes IDs made by CreateId by their prefix alone, ignoring case. "STA..42" matches,
        /// while "sta.42" and null do not.
        /// </summary>
        public static bool IsUserStatsId(string id)
            => id != null && id.StartsWith(IdPrefix + "..", StringComparison.OrdinalIgnoreCase);

        public UserStats()
        {
        }

        public UserStats(IdmUser user)
        {
            Id = CreateId(user);
            UserId = user?.Id;
            SubjectId = UserId;
        }

        protected UserStats(object id)
        {
            Id = id?.ToString();
        }

        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; }

        /// <summary>
        /// Nullable, so a document that never recorded a launch holds null rather than zero.
        /// </summary>
        [JsonProperty(PropertyName = "launchCount")]
        public long? LaunchCount { get; set; }

        [JsonProperty(PropertyName = "lastLaunchTimestamp")]
        public DateTimeOffset? LastLaunchTimestamp { get; set; }

        /// <summary>
        /// Both read-date maps stay null until assigned.
        /// </summary>
        [JsonProperty(PropertyName = "tocReadDates")]
        public Dictionary<string, DateTimeOffset> TocReadDates { get; set; }

        [JsonProperty(PropertyName = "privacyReadDates")]
        public Dictionary<string, DateTimeOffset> PrivacyReadDates { get; set; }

        [JsonProperty(PropertyName = "lastActiveGoal")]
        public string LastActiveGoalId { get; set; }
    }
}
