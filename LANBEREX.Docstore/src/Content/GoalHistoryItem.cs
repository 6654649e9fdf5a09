using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class GoalHistoryItem : IComparable<GoalHistoryItem>
    {
        [JsonProperty(PropertyName = "gid")]
        public String GoalId { get; set; }

        [JsonProperty(PropertyName = "successGoalTag")]
        public ContentTag SuccessGoalTag { get; set; }
        [JsonProperty(PropertyName = "failGoalTag")]
        public ContentTag FailGoalTag { get; set; }

        [JsonProperty(PropertyName = "start")]
        public DateTimeOffset StartUTC { get; set; } // UTC Time of start of goal in user's timezone

        [JsonProperty(PropertyName = "end")]
        public DateTimeOffset EndUTC { get; set; } // UTC Time of end of goal in user's timezone. Inclusive.

        [JsonProperty(PropertyName = "any")]
        public Boolean AnyRule { get; set; } // Does this goal succeed on any rule alone or all rules.

        [JsonProperty(PropertyName = "mod")]
        public DateTimeOffset LastModifiedUTC { get; set; } // the last time this goal item changed

        [JsonProperty(PropertyName = "dailies")]
        public SortedSet<DailyStatus> dailies { get; set; } = new SortedSet<DailyStatus>();

        /// <summary>
        /// If we change the number of rules after the goal was selected the expected rules may be different from the stored rules.
        /// </summary>
        [JsonProperty(PropertyName = "expected")]
        public HashSet<String> expectedRules { get; set; } = new HashSet<String>();

        [JsonProperty(PropertyName = "succeeded")]
        public HashSet<String> succeedRules { get; set; } = new HashSet<String>();

        public GoalHistoryItem() : base()
        {
        }

        public GoalHistoryItem(DateTimeOffset start, DateTimeOffset end, String goalId, List<String> ruleIds, Boolean anyRule) : base()
        {
            // The bounds are swapped if they are reversed, so StartUTC never exceeds EndUTC.
            if (end < start)
            {
                this.EndUTC = start.ToUniversalTime();
                this.StartUTC = end.ToUniversalTime();
            }
            else
            {
                this.StartUTC = start.ToUniversalTime();
                this.EndUTC = end.ToUniversalTime();
            }
            this.GoalId = goalId;
            // Throws if ruleIds is null.
            this.expectedRules = new HashSet<String>(ruleIds);
            this.AnyRule = anyRule;
            this.LastModifiedUTC = StartUTC;
            return;
        }

        /// <summary>
        /// Returns any tags that should be applied to the user's effective tag list
        /// </summary>
        /// <returns></returns>
        internal List<ContentTag> EarnedTags()
        {
            // success
            if (GoalSucceeded() && this.SuccessGoalTag != null)
            {
                return new List<ContentTag> { SuccessGoalTag };
            }

            // failure
            if (this.IsTimedOut() && !GoalSucceeded() && FailGoalTag != null)
            {
                return new List<ContentTag> { FailGoalTag };
            }

            return new List<ContentTag>() { };
        }

        /// <summary>
        /// Mark a goal as completed by adding the corresponding rule ID. Once the goal has succeeded within its period,
        /// the goal ends right after the given time.
        /// </summary>
        /// <param name="ruleId">Which rule to succeed.</param>
        /// <returns>Whether anything was changed.</returns>
        public Boolean MarkGoalCompleted(String ruleId, DateTimeOffset nowUTC)
        {
            bool modified = false;
            modified = succeedRules.Add(ruleId);
            // Once the goal has succeeded within the period, the period is cut to one second after
            // now, so the item times out and no longer blocks a new goal.
            if (this.GoalSucceeded()
                && nowUTC >= StartUTC && nowUTC <= EndUTC)
            {
                this.EndUTC = nowUTC + TimeSpan.FromSeconds(1);
                modified = true;
            }

            if (modified)
            {
                LastModifiedUTC = DateTimeOffset.UtcNow;
            }

            return modified;
        }

        public Boolean GoalSucceeded()
        {
            // Any rules can be done once...
            if (succeedRules.Count > 0 && AnyRule)
            {
                return true;
            }

            return !expectedRules.Except(succeedRules).Any();
        }

        /// <summary>
        /// Toggles the completeness status for a given day and a rule, returns whether the record changed.
        /// </summary>
        /// <param name="whenInUserTz">The date+time to modify expressed in the user's time zone.</param>
        /// <param name="ruleId">Which rule the day satisfies.</param>
        /// <param name="completed">Whether the rule has been completed on that day.</param>
        /// <returns>Whether anything was modified.</returns>
        public Boolean ToggleDayCompleted(DateTimeOffset whenInUserTz, String ruleId, Boolean completed)
        {
            var modified = false;
            var whenUTC = whenInUserTz.ToUniversalTime();
            // The calendar date as the user sees it, which can differ from the UTC date near
            // midnight.
            var whenLocalDate = DateTime.SpecifyKind(whenInUserTz.Date, DateTimeKind.Unspecified);

            // Throws when the time is outside the period; the start check compares only dates, so
            // earlier hours of the first UTC day are allowed.
            if (whenUTC.Date < this.StartUTC.Date || whenUTC > this.EndUTC)
            {
                throw new ArgumentException("Daily Status date out of range");
            }

            var today = dailies.FirstOrDefault(d => d.Date.Equals(whenLocalDate));
            // A day entry is created only when a rule is being set, so removing a rule never
            // leaves empty entries behind.
            if (null == today && completed)
            {
                today = new DailyStatus(whenLocalDate);

                dailies.Add(today);
            }

            if (completed)
            {
                modified = today.AddSatisfiedRule(ruleId);
            }
            else if (null != today)
            {
                modified = today.RemoveSatisfiedRule(ruleId);
            }

            if (modified)
            {
                LastModifiedUTC = DateTimeOffset.UtcNow;
            }

            return modified;
        }

        /// <summary>
        /// Produces one entry per day from start to end in the user's offset, failing days that
        /// have no record; for example a 3-day period gives 3 entries.
        /// </summary>
        public SortedSet<DailyStatusViewModel> GenerateEffectiveDailies(TimeSpan userTZOffset)
        {
            var currInUserTz = StartUTC + userTZOffset;
            var ed = new SortedSet<DailyStatusViewModel>();
            while (currInUserTz < (EndUTC + userTZOffset))
            {
                var day = dailies.FirstOrDefault(d => d.Date.Equals(currInUserTz.Date));
                if (null == day)
                {
                    ed.Add(new DailyStatusViewModel(false, currInUserTz.Date));
                }
                else
                {
                    // A day succeeds only if its satisfied rules are exactly the expected rules,
                    // even when AnyRule is set.
                    ed.Add(new DailyStatusViewModel(day.Success(expectedRules), currInUserTz.Date));
                }

                currInUserTz += TimeSpan.FromDays(1);
            }

            return ed;
        }

        public Int32 CountSuccessDays(SortedSet<DailyStatusViewModel> dailies)
        {
            return CountDays(true, dailies);
        }

        public Int32 CountFailDays(SortedSet<DailyStatusViewModel> dailies)
        {
            return CountDays(false, dailies);
        }

        /// <summary>
        /// The fail count is every entry that is not a success, including days with no record.
        /// </summary>
        private Int32 CountDays(Boolean success, SortedSet<DailyStatusViewModel> dailies)
        {
            var total = dailies.Count;
            var successCount = 0;
            foreach (var day in dailies)
            {
                if (day.Success)
                {
                    successCount++;
                }
            }

            if (success)
            {
                return successCount;
            }
            else
            {
                return total - successCount;
            }
        }

        public Boolean IsTimedOut()
        {
            // If the current time in UTC is past endUTC, this history item is timed out.
            return DateTimeOffset.Now.ToUniversalTime() > this.EndUTC;
        }

        public Int32 CompareTo(GoalHistoryItem other)
        {
            if (this == other) return 0;
            if (other == null) return 1;

            var goalIdCompare = String.Compare(GoalId, other.GoalId, StringComparison.Ordinal);
            if (goalIdCompare != 0) return goalIdCompare;

            var startCompare = StartUTC.CompareTo(other.StartUTC);
            if (startCompare != 0) return startCompare;
            return EndUTC.CompareTo(other.EndUTC);
        }
    }
}
