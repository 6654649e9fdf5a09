/*
 * Tracks one user's progress through curriculums and goals in a single document whose ID comes
 * from the user's ID. Each curriculum keeps an ordered list of topic plans and each goal an
 * ordered list of levels, both made of LockableContentStats entries that are locked or unlocked.
 * The constructors decide which entries start unlocked, and UnlockNext opens further entries in
 * list order. Lookups by content ID treat an unknown ID as locked. The inner lists are private but
 * carry JsonProperty, so Newtonsoft still saves and restores them with the document.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Models
{
    public class UserProgressStats : DocBaseModel
    {
        public const string IdPrefix = "prg";

        /// <summary>
        /// Throws for a null user, and then, through the string overload, for a null user.Id.
        /// </summary>
        public static string CreateId(IdmUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return CreateId(user.Id);
        }

        /// <summary>
        /// Same format as the other per-user IDs, so userId "42" gives "prg..42".
        /// </summary>
        public static string CreateId(string userId)
        {
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }

            return $"{IdPrefix}..{userId}";
        }

        [JsonProperty("curriculums")] public List<CurriculumStats> Curriculums { get; set; } = new List<CurriculumStats>();

        [JsonProperty("goals")] public List<GoalStats> Goals { get; set; } = new List<GoalStats>();

        public UserProgressStats()
        {
        }

        /// <summary>
        /// CreateId throws for a null idmUser before SubjectId is set. Both the curriculum list and
        /// the goal list start empty.
        /// </summary>
        public UserProgressStats(IdmUser idmUser) : this()
        {
            Id = CreateId(idmUser);
            SubjectId = idmUser?.Id;
        }

        /// <summary>
        /// Returns the first entry with a matching content ID. Returns null when there is none or
        /// when the list was deserialized as null.
        /// </summary>
        public CurriculumStats GetCurriculumStats(string curriculumContentId)
        {
            return Curriculums?.FirstOrDefault(stats => stats.ContentId == curriculumContentId);
        }

        public GoalStats GetGoalStats(string goalContentId)
        {
            return Goals?.FirstOrDefault(stats => stats.GoalContentId == goalContentId);
        }
    }

    public class CurriculumStats
    {
        [JsonProperty("contentId")] public string ContentId { get; set; }

        [JsonProperty("startTopicPlanId")] public string StartTopicPlanId { get; set; }

        [JsonProperty("defaultTopicPlanId")] public string DefaultTopicPlanId { get; set; }

        [JsonProperty("topicPlans")] private List<TopicPlanStats> TopicPlans { get; set; } = new List<TopicPlanStats>();

        [JsonProperty("viewed")] public bool Viewed { get; set; }

        public CurriculumStats()
        {
        }

        /// <summary>
        /// Example with topicPlanIds a, b, c and start b. The first loop unlocks only b. The
        /// backward pass sees c locked and leaves the flag false, sees b unlocked and sets the
        /// flag, then unlocks a, leaving a and b open and c locked. So every plan up to and
        /// including the start plan opens. When the start ID is not in the list, every plan stays
        /// locked. A null topicPlanIds throws when it is enumerated.
        /// </summary>
        public CurriculumStats(string contentId, List<string> topicPlanIds, string startTopicPlanId, string defaultTopicPlanId)
        {
            ContentId = contentId;
            StartTopicPlanId = startTopicPlanId;
            DefaultTopicPlanId = defaultTopicPlanId;

            foreach (var id in topicPlanIds)
            {
                TopicPlans.Add(new TopicPlanStats(id, id != startTopicPlanId));
            }

            var nextIsLocked = false;
            for (var i = TopicPlans.Count - 1; i >= 0; i--)
            {
                if (nextIsLocked)
                {
                    TopicPlans[i].IsLocked = false;
                }
                else
                {
                    nextIsLocked = !TopicPlans[i].IsLocked;
                }
            }
        }

        /// <summary>
        /// Opens only the first locked plan in list order, and does nothing when all plans are
        /// open. With a and b open and c locked, c opens.
        /// </summary>
        public void UnlockNext()
        {
            foreach (var topicPlan in TopicPlans)
            {
                if (topicPlan.IsLocked)
                {
                    topicPlan.IsLocked = false;
                    break;
                }
            }
        }

        /// <summary>
        /// An ID with no matching plan counts as locked, so a missing plan and a locked plan look
        /// the same to callers.
        /// </summary>
        public bool IsTopicPlanLocked(string topicPlanContentId)
        {
            var topicPlanStats = GetTopicPlanStats(topicPlanContentId);

            if (topicPlanStats == null)
                return true;

            return topicPlanStats.IsLocked;
        }

        /// <summary>
        /// Linear search that returns the first matching plan, or null.
        /// </summary>
        public TopicPlanStats GetTopicPlanStats(string topicPlanContentId)
        {
            foreach (var tp in TopicPlans)
            {
                if (tp.ContentId == topicPlanContentId)
                    return tp;
            }

            return null;
        }
    }

    public class GoalStats
    {
        [JsonProperty("goalContentId")] public string GoalContentId { get; set; }

        // If user has started from a goal level other than the default first, this indicates which one.
        [JsonProperty("startingLevelId")] public string StartingLevelId { get; set; }

        // Which Goal & GoalLevel the user is currently working on.
        [JsonProperty("activeLevelId")] public string ActiveLevelId { get; set; }

        // An ordered list of progress on each GoalLevel, starting with the GoalLevel the user is currently on and continuing
        // (potentially into future levels) after that.
        [JsonProperty("goalLevelStats")] private List<GoalLevelStats> LevelStats { get; set; } = new List<GoalLevelStats>();

        public GoalStats()
        {
        }

        /// <summary>
        /// Only the level whose ID equals startingLevelId starts unlocked. If startingLevelId
        /// matches no level, every level starts locked. Unlike the CurriculumStats constructor,
        /// earlier levels are not opened.
        /// </summary>
        public GoalStats(string goalContentId, List<string> goalLevels, string startingLevelId)
        {
            GoalContentId = goalContentId;
            StartingLevelId = startingLevelId;

            foreach (var id in goalLevels)
            {
                LevelStats.Add(new GoalLevelStats(id, id != startingLevelId));
            }
        }

        /// <summary>
        /// Throws before changing anything when the level is not in the list. Otherwise it unlocks
        /// the level, records the FHIR goal ID and makes the level active. StartingLevelId is set
        /// only while it is still null, so the first level ever activated stays the starting level.
        /// </summary>
        public void ActivateGoalLevel(string goalLevelId, string goalFhirDocId)
        {
            var goalLevelStats = LevelStats.FirstOrDefault(stats => stats.ContentId == goalLevelId);
            if (goalLevelStats == null)
            {
                throw new Exception("goalLevelIdnot found in LevelStats");
            }

            goalLevelStats.IsLocked = false;
            goalLevelStats.FhirGoalId = goalFhirDocId;

            ActiveLevelId = goalLevelId;

            if (StartingLevelId == null)
            {
                StartingLevelId = goalLevelId;
            }
        }

        public void CancelActiveGoalLevel(string goalLevelId)
        {
            ActiveLevelId = null;
        }

        /// <summary>
        /// Example with levels L1, L2, L3: current L2 unlocks L3. Current L3, or an ID not in the
        /// list, unlocks nothing. Levels beyond the next one are left as they are.
        /// </summary>
        public void UnlockNext(string currentLevelId)
        {
            GoalLevelStats toUnlock = null;
            if (currentLevelId == null)
            {
                // This case is probably only relevant for development and testing.
                // Just unlock the first level, since the user hasn't started yet.
                toUnlock = LevelStats.FirstOrDefault();
            }
            else
            {
                // Find the current GoalLevel, then unlock the next item, assuming it exists.
                var currentIndex = LevelStats.FindIndex(stats => stats.ContentId == currentLevelId);

                // Don't bother with the last item. There's no next one
                if (currentIndex >= 0 && currentIndex < LevelStats.Count - 1)
                {
                    toUnlock = LevelStats[currentIndex + 1];
                }
            }

            if (toUnlock != null)
            {
                toUnlock.IsLocked = false;
            }
        }

        /// <summary>
        /// Unknown IDs report locked, the same rule as IsTopicPlanLocked.
        /// </summary>
        public bool IsItemLocked(string itemContentId)
        {
            foreach (var stats in LevelStats)
            {
                if (stats.ContentId == itemContentId)
                    return stats.IsLocked;
            }

            return true;
        }

        /// <summary>
        /// Returns a new list of the unlocked levels in stored order, or null when LevelStats is
        /// null.
        /// </summary>
        public List<GoalLevelStats> UnlockedItems()
        {
            return LevelStats?.Where(levelStat => !levelStat.IsLocked)?.ToList();
        }
    }

    public class LockableContentStats
    {
        [JsonProperty("contentId")] public string ContentId { get; set; }

        [JsonProperty("isLocked")] public bool IsLocked { get; set; }

        public LockableContentStats()
        {
        }

        /// <summary>
        /// Entries start locked unless the caller passes false.
        /// </summary>
        public LockableContentStats(string contentId, bool isLocked = true)
        {
            ContentId = contentId;
            IsLocked = isLocked;
        }
    }

    public class GoalLevelStats : LockableContentStats
    {
        /// <summary>Database Id of a user's FHIR Goal entity. This field's set after they've started Goal's first level.</summary>
        [JsonProperty("fhirGoalId")]
        public string FhirGoalId { get; set; }
        public GoalLevelStats()
        {
        }

        public GoalLevelStats(string contentId, bool isLocked = true, string fhirGoalId = null)
            : base(contentId, isLocked)
        {
            FhirGoalId = fhirGoalId;
        }
    }
}
