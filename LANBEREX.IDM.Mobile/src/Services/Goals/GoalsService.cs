using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Goals
{
    /// <summary>
    /// Supplies goal content and filters it to the goals a user has unlocked through profile tags.
    /// Also reads and writes the user's GoalHistory.
    /// </summary>
    public class GoalsService : ServiceBase, IGoalsService
    {
        private IContentService ContentService => IoCRegistry.Locate<IContentService>();

        public async Task<List<Goal>> GetAllGoalContent()
        {
            var result = new List<Goal>();
            try
            {
                // Repository reads run on a worker thread. Any failure is logged and yields an
                // empty list rather than throwing.
                var list = await Task.Run(() => Repo.GetAllDocumentsOfType<Goal>());
                if (list != null)
                {
                    result = list;
                }
            }
            catch (Exception ex)
            {
                LogError("Failed to retrieve available goals", ex);
            }

            return result;
        }

        public async Task<List<Goal>> GetUnlockedGoals()
        {
            var unlockedGoals = new List<Goal>();
            // The user is fetched outside the try. A failure here propagates, while later errors
            // are logged and return whatever was unlocked so far, still sorted.
            var user = await UserProfileService.GetUserDoc();

            var goals = new List<Goal>();
            try
            {
                // Get Goal content
                var pack = await ContentService.FindContentById<ContentPack>(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-goal-content"));
                if (pack?.ReferenceIds != null)
                {
                    foreach (var goalId in pack.ReferenceIds)
                    {
                        var goal = await ContentService.FindContentById<Goal>(goalId);
                        if (goal != null)
                        {
                            goals.Add(goal);
                        }
                        else
                        {
                            LogWarning("Goal is empty for id: " + goalId);
                        }
                    }
                }

                if (!Logging.Assert(goals != null, "Goal was null"))
                {
                    return unlockedGoals;
                }

                // 1. For each goal
                // 2. If user has tag, add
                // 3. If goal has tag, add if current user has tag
                var canShowSensativeGoals = HasUserUnlockedAllGoals(user);
                // Only "plan"-type user tags can satisfy the sensitive-plan check further down.
                var userPlanTags = user.Tags.Where(t => t.Type == "plan").Select(t => t.Value).ToList();
                foreach (Goal goal in goals)
                {
                    // check that user has the tag
                    var tagSatisfied = false;
                    foreach (var goalTag in goal.Tags)
                    {
                        foreach (var userTag in user.Tags)
                        {
                            // A sensitive goal tag never matches unless the user holds the
                            // all-goals tag. This holds whatever the user's tags are.
                            if (SensitivePlanTags.Contains(goalTag.Name) && !canShowSensativeGoals)
                            {
                                continue;
                            }

                            // A goal tag's Name is compared with a user tag's Value. One match on
                            // any goal tag is enough to unlock the goal.
                            if (goalTag.Name == userTag.Value)
                            {
                                tagSatisfied = true;
                                break;
                            }
                        }
                    }

                    var goalTagIsOnlySensitive = goal.Tags
                        .Where(t => t.TagType == "plan")
                        .Select(t => t.Name)
                        .Intersect(SensitivePlanTags)
                        .Any();

                    // if user has Sensitive Goal but hasn't unlocked it yet then it is locked
                    if (tagSatisfied && goalTagIsOnlySensitive)
                    {
                        // A matched goal carrying a sensitive plan tag stays unlocked only if the
                        // user also has a sensitive plan tag of type "plan".
                        tagSatisfied = userPlanTags.Intersect(SensitivePlanTags).Any();
                    }

                    if (tagSatisfied)
                    {
                            unlockedGoals.Add(goal);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Error getting goals", ex);
            }

            // Order is by goal type rank first, then by the numeric tag prefix.
            unlockedGoals.Sort(CompareGoal);

            return unlockedGoals;
        }

        private static bool HasUserUnlockedAllGoals(IdmUser user)
        {
            bool unlockedAll = false;
            foreach (var userTag in user.Tags)
            {
                if (userTag.Value.Equals(GoalHistory.AllGoalsTag.Name))
                    unlockedAll = true;
            }


            return unlockedAll;
        }


        /// <summary>
        /// Goals tagged with these plan names are hidden unless both checks above pass.
        /// </summary>
        static List<string> SensitivePlanTags = new List<string>(){"plan_moreshots"};

        static int CompareGoal(Goal A, Goal B)
        {
            if (GoalTypeToInt(A.GoalType) > GoalTypeToInt(B.GoalType)) return 1;
            if (GoalTypeToInt(A.GoalType) < GoalTypeToInt(B.GoalType)) return -1;

            if (GoalTagValue(A.Tags) > GoalTagValue(B.Tags)) return 1;
            if (GoalTagValue(A.Tags) < GoalTagValue(B.Tags)) return -1;

            return 0;
        }


        /// <summary>
        /// We want a specific order of goals - at the moment only one of each type so this works.
        /// If we have more starter goals, we will probably want to conbine this with tag value.
        /// </summary>
        static int GoalTypeToInt(string type)
        {
            // Unknown types rank 6 and sort after all listed types. The -1 initial value is always
            // overwritten.
            int retVal = -1;
            switch (type)
            {
                case ("BG-A"):
                    retVal = 0;
                    break;
                case ("Insulin-A"):
                    retVal = 1;
                    break;
                case ("Nutrition-A"):
                    retVal = 2;
                    break;
                case ("Activity-A"):
                    retVal = 3;
                    break;
                case ("Activity-B"):
                    retVal = 4;
                    break;
                case ("RR-A"):
                    retVal = 5;
                    break;
                default:
                    retVal = 6;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Uses the leading number before "_" of the last tag that parses. For example, tags "3_x"
        /// and "7_y" give 7. Tags without a numeric prefix are ignored, and none at all gives 0.
        /// </summary>
        static int GoalTagValue(List<ContentTag> tags)
        {
            int value = 0;
            foreach (var tag in tags)
            {
                string[] split = tag.Name.Split('_');
                int tagValue = -101;
                if (Int32.TryParse(split[0], out tagValue))
                {
                    value = tagValue;
                }
            }
            return value;
        }

        public bool CanShowInsulinGoals()
        {
            // Reads the cached user synchronously. Only the "plan_moreshots" value unlocks insulin
            // goals here, regardless of the all-goals tag.
            var user = UserProfileService.GetUserDocUnsafe();

            foreach (var userTag in user.Tags)
            {
                if (userTag.Value == "plan_moreshots")
                    return true;
            }
            return false;
        }

        public async Task<GoalHistory> GetGoalHistory()
        {
            try
            {
                var uid = UserProfileService.GetUserDocUnsafe().Id;
                string profileDocId = GoalHistory.CreateId(uid);

                GoalHistory gh = await Repo.GetAsync<GoalHistory>(profileDocId);
                // A missing history is created in memory only. It is persisted on the next save.
                if (gh == null)
                {
                    gh = new GoalHistory(uid);
                }

                return gh;
            }
            catch (Exception ex)
            {
                Logging.Error("Error getting goal history", ex);
            }

            // Returns null on error. CancelGoal and StartGoal check for it.
            return null;
        }

        private async Task<bool> SaveGoalHistory(GoalHistory gh)
        {
            try
            {
                return await Repo.SaveAsync(gh);
            }
            catch (Exception ex)
            {
                Logging.Error("Error saving goal history", ex);
            }

            return false;
        }

        public async Task<bool> CancelGoal(string goalId)
        {
            GoalHistory gh = await GetGoalHistory();
            if (gh == null)
            {
                return false;
            }
            DateTimeOffset now = DateTimeOffset.Now;

            // Uses local DateTimeOffset.Now, not the time provider used by the step-goal tracker.
            gh.CancelGoal(goalId, now);

            return await SaveGoalHistory(gh);
        }

        public async Task<GoalHistory> StartGoal(string goalId)
        {
            GoalHistory gh = await GetGoalHistory();
            if (gh == null)
            {
                return null;
            }
            // A null result for an unknown id is dereferenced below.
            Goal goal = await ContentService.FindContentById<Goal>(goalId);

            // A goal with an entry for today's date in the user's time zone is not restarted.
            var goalEntry = gh.GetGoalHistoryItemInUserTimeZone(DateTimeOffset.Now, goalId);
            if (goalEntry != null)
            {
                // goal is already started - no more to do
                return gh;
            }

            var now = DateTimeOffset.Now;
            int duration = goal.DurationDays;
            List<string> requirements = goal.RuleContentIds;
            ContentTag successTag = goal.SuccessTag;
            ContentTag failTag = goal.FailTag;

            if (duration < 0)
            {
                // Some goals need to have their duration minus a certain number of days, 
                // We still need to, however, save the goal as today - so we need to add the days
                // back to now for timezone purposes.
                // Also, special, hidden goals only allow one attempt.
                var alteredNowDate = now + TimeSpan.FromDays(duration);
                // if we have a history for that date
                var existingGoalHistoryItem = gh.GetGoalHistoryItemInUserTimeZone(alteredNowDate, goalId);
                if (existingGoalHistoryItem != null)
                {
                    // have to use the altered date to see if the existing goal is still timed out (ie, in the past)
                    if (existingGoalHistoryItem.IsTimedOut())
                    {
                        // if so, increment the altered to start the next day
                        alteredNowDate = now + TimeSpan.FromMinutes(1);
                    }
                }
                gh.InitGoalInUserTimeZone(goalId, alteredNowDate, now + TimeSpan.FromHours(2), requirements, false, successTag, failTag);
            }
            else
            {
                // The end date is inclusive. A duration of 7 ends six days after today; a duration
                // of 0 ends yesterday.
                gh.InitGoalInUserTimeZone(goalId, now, now + TimeSpan.FromDays(duration - 1), requirements, false, successTag, failTag);
            }

            // The save result is ignored, so the returned history may not be persisted.
            await SaveGoalHistory(gh);

            return gh;
        }

        /**
         * We are removing all goal tags because the entire concept of picking one of each goal
         * is no longer valid. As such, all code referring to these tags (except for when we do
         * this code) should be removed and we'll eventually be down to one goal at a time.
         */
        public async Task ClearAllGoalsTags()
        {
            try
            {
                var user = await UserProfileService.GetUserDoc();

                var tagsToRemove = new List<IdmUser.Tag>();
                foreach (var tag in user.Tags)
                {
                    // Removes only tags whose Type is in AllGoalAddedType. Other tags are left in
                    // place.
                    if (GoalTagTypes.AllGoalAddedType.Contains(tag.Type))
                    {
                        tagsToRemove.Add(tag);
                    }
                }

                await UserProfileService.RemoveUserProfileTags(tagsToRemove);
            }
            catch (Exception ex)
            {
                Logging.Error("Error removing goal tags", ex);
            }
        }

        public bool HasCompletedAssessment()
        {
            // Users in the DiGA program are always treated as having completed the assessment.
            if (FeatureEnabledService.IsUserInDiGAProgram())
            {
                return true;
            }

            var user = UserProfileService.GetUserDocUnsafe();

            foreach (var userTag in user.Tags)
            {
                if (userTag.Value == "goal_assess_complete")
                    return true;
            }

            return false;
        }
    }
}
