/*
 * Holds one user's goal history as a sorted set of goal items and tracks through HasBeenModified
 * whether anything changed since load. Public methods find the items whose start-to-end window
 * contains a given moment and goal id, then hand day toggles and completion to those items, OR-ing
 * each result into the flag. Starting a goal is refused while any item has not timed out, and
 * cancelling cuts an item's end to the given moment. Earned tags combine each item's own tags with
 * a shared tag that is added once enough failures or successes accumulate.
 */
using LANBEREX.Docstore.Internal;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class GoalHistory : DocBaseModel
    {
        public const String IdPrefix = "ghd";
        public const Int32 MaximumFailures = 2;
        public const Int32 MaximumSuccesses = 2;
        public static ContentTag AllGoalsTag = new ContentTag("4B8pHeeenxCURuUKBwl2XR", "all_goals", "all goals");

        [JsonProperty(PropertyName = "history")]
        public SortedSet<GoalHistoryItem> History { get; set; }

        [JsonIgnore]
        public Boolean HasBeenModified { get; set; } = false; // keeps track of whether the document has been modified since it was loaded.

        #region Public Methods

        public static String CreateId(String userID)
        {
            if (userID == null)
            {
                throw new ArgumentNullException(nameof(userID));
            }

            // For user "u1" this yields "ghd..u1", the form IsGoalHistoryId recognises.
            return $"{IdPrefix}..{userID}";
        }

        public static Boolean IsGoalHistoryId(String id)
        {
            // Uses an ordinal prefix check, and returns false rather than throwing on null.
            return id != null && id.StartsWith($"{IdPrefix}..", StringComparison.Ordinal);
        }

        public GoalHistory() : base()
        {
            History = new SortedSet<GoalHistoryItem>();
        }

        public GoalHistory(String userID)
            : this()
        {
            Id = CreateId(userID);
            SubjectId = userID;
            HasBeenModified = true; // new instances are considered "modified"
        }

        public void SetChannels(List<String> channels)
        {
            if (this.Channels == null && channels == null) return;
            if (this.Channels == null || channels == null)
            {
                HasBeenModified = true;
            }
            else
            {
                // This assignment keeps a true flag set by earlier changes, because it ORs rather
                // than overwrites.
                HasBeenModified |= !this.Channels.OrderBy(x => x).SequenceEqual(channels.OrderBy(x => x));
            }

            // Because the flag may already be true from earlier edits, an equal list can still
            // replace the stored one here.
            if (HasBeenModified)
            {
                this.Channels = channels;
            }
        }

        public IEnumerable<GoalHistoryItem> AllHistory()
        {
            // Returns a copy in the set's order: goal id, then start, then end.
            return History.ToList();
        }

        public List<ContentTag> EarnedTags()
        {
            var earnedTags = new HashSet<ContentTag>();
            var numberOfFails = 0;
            var numberOfSuccesses = 0;

            foreach (var item in History)
            {
                // Only timed-out items that did not succeed count as failures; a succeeded item
                // counts as a success whether or not it has timed out.
                if (!item.GoalSucceeded() && item.IsTimedOut())
                {
                    ++numberOfFails;
                }

                if (item.GoalSucceeded())
                {
                    ++numberOfSuccesses;
                }

                var itemTags = item.EarnedTags();
                if (itemTags != null)
                {
                    earnedTags.UnionWith(itemTags);
                }
            }

            // See if we've earned the all_goals tag
            if (numberOfFails >= MaximumFailures)
            {
                // With MaximumFailures at 2, two timed-out failed items are enough, whichever
                // goals they belong to.
                earnedTags.Add(AllGoalsTag);
            }

            if (numberOfSuccesses >= MaximumSuccesses)
            {
                earnedTags.Add(AllGoalsTag);
            }

            return earnedTags.ToList();
        }

        /// <summary>
        /// Toggles the completeness status for a given day.
        /// </summary>
        /// <param name="goalId">Which goal to update.</param>
        /// <param name="ruleId">Which rule the day satisfies.</param>
        /// <param name="whenInUserTime">The day to modify expressed in the user's time zone.</param>
        /// <param name="completed">Whether the rule has been completed on that day.</param>
        public void ToggleDayCompletedInUserTimezone(String goalId, String ruleId, DateTimeOffset whenInUserTime, Boolean completed)
        {
            var gItems = this.GetAllGoalHistoryItemInUserTimeZone(whenInUserTime, goalId);
            if (gItems == null || !gItems.Any())
            {
                return;
            }

            foreach (var gItem in gItems)
            {
                // The call is placed before the || so every matching item is toggled even when the
                // flag is already true.
                HasBeenModified = gItem.ToggleDayCompleted(whenInUserTime, ruleId, completed) || HasBeenModified;
            }
        }

        /// <summary>
        /// Marks an goal history item as completed.
        /// </summary>
        /// <param name="goalId"></param>
        /// <param name="ruleId"></param>
        /// <param name="whenInUserTime"></param>
        /// <param name="nowUserTime"></param>
        public void MarkGoalCompletedInUserTimezone(String goalId, String ruleId, DateTimeOffset whenInUserTime, DateTimeOffset nowUserTime)
        {
            var gItems = this.GetAllGoalHistoryItemInUserTimeZone(whenInUserTime.ToUniversalTime(), goalId);
            if (gItems == null || !gItems.Any())
            {
                return;
            }

            foreach (var gItem in gItems)
            {
                // MarkGoalCompleted receives the current time in UTC; an item whose goal succeeds
                // within its window gets its end moved to one second after that time.
                HasBeenModified = gItem.MarkGoalCompleted(ruleId, nowUserTime.ToUniversalTime()) || HasBeenModified;
            }
        }

        public GoalHistoryItem InitGoalInUserTimeZone(String goalId, DateTimeOffset start, DateTimeOffset end, List<String> ruleIds, Boolean anyRule, ContentTag successTag = null, ContentTag failTag = null)
        {
            // If the user has any active goals we should never create a new one.
            if (this.History.Count(g => !g.IsTimedOut()) > 0) return null;

            // Set before the lookup, so any call that reaches here marks the history modified,
            // even when it returns an existing item.
            HasBeenModified = true;
            var gItem = GetGoalHistoryItemInUserTimeZone(start, goalId);
            if (gItem == null)
            {
                if (start > end)
                {
                    // swap
                    var tmp = start;
                    start = end;
                    end = tmp;
                }

                // add a day
                end = end + TimeSpan.FromDays(1);

                // trim the times to the start of the day.
                end = end.TrimTime();

                // The end is pushed one day later before trimming so the last requested day lies
                // inside the window, since lookups treat the end as exclusive; the start is
                // trimmed only here, after the lookup above used the untrimmed value.
                gItem = new GoalHistoryItem(start.TrimTime().ToUniversalTime(), end.ToUniversalTime(), goalId, ruleIds, anyRule);
                gItem.FailGoalTag = failTag;
                gItem.SuccessGoalTag = successTag;
            }

            // An item equal in goal id, start and end to one already stored is not added again by
            // the sorted set.
            History.Add(gItem);
            return gItem;
        }

        public GoalHistoryItem GetGoalHistoryItemInUserTimeZone(DateTimeOffset whenInUserTime, String goalId)
        {
            return this.GetAllGoalHistoryItemInUserTimeZone(whenInUserTime, goalId).FirstOrDefault();
        }

        public IEnumerable<GoalHistoryItem> GetAllGoalHistoryItemInUserTimeZone(DateTimeOffset whenInUserTime, String goalId)
        {
            // Start is inclusive and end exclusive, and the query is deferred, so it reads History
            // at the time it is enumerated.
            return History.Where(g => g.StartUTC <= whenInUserTime.ToUniversalTime()
                                      && g.EndUTC > whenInUserTime.ToUniversalTime()
                                      && g.GoalId == goalId);
        }

        public Boolean CancelGoal(String goalId, DateTimeOffset whenInUserTime)
        {
            var gItem = GetGoalHistoryItemInUserTimeZone(whenInUserTime, goalId);
            if (gItem == null)
            {
                return false;
            }

            // The item times out once the current time passes this moment; only the first matching
            // item is cut.
            gItem.EndUTC = whenInUserTime.ToUniversalTime();
            HasBeenModified = true;
            return true;
        }

        #endregion Public Methods
        private GoalHistoryItem GetActiveGoal(GoalHistory goalHistory)
        {
            // Active here means ending after the current UTC time; the first in sort order is
            // returned, and null when there is none.
            var activeGoals = this.AllHistory().Where(x => x.EndUTC > DateTimeOffset.UtcNow).ToList();
            if (activeGoals.Count > 1)
            {
                DocstoreLogger.Warn("More than one active goal.  This should not happen. ", null);
            }

            return activeGoals.FirstOrDefault();
        }
    }
}
