/*
 * Activates and cancels a daily step goal and builds its status text. Collaborating services are
 * looked up from IoCRegistry whenever they are used. ActivateGoal looks for a StepGoal that starts
 * on the current day, reuses it or creates one, marks it active, saves it, and attaches it to the
 * summary before saving progress stats. CancelGoal reloads the stored goal by id before marking it
 * cancelled and saving it.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Internal;

namespace LANBEREX.IDM.Mobile.Services.Goals
{
    public class DailyStepGoalTracker : IGoalTracker
    {
        /// <summary>
        /// Each of these properties resolves the service from IoCRegistry on every access, so the
        /// instance holds no service references.
        /// </summary>
        private IRepositoryService _repoService => IoCRegistry.Locate<IRepositoryService>();

        private IPersonalDataService _personalDataService => IoCRegistry.Locate<IPersonalDataService>();

        private Common.Mobile.Core.Services.SystemService.ITimeProvider _timeProvider => IoCRegistry.Locate<Common.Mobile.Core.Services.SystemService.ITimeProvider>();

        private IIdmUserProfileService _userService => IoCRegistry.Locate<IIdmUserProfileService>();

        public async Task<List<GoalSummary>> GetUnlockedSummaries(Goal goal)
        {
            var goalSummaries = new List<GoalSummary>();

            var stats = await _personalDataService.GetProgressStats(true);
            var goalStats = stats?.GetGoalStats(goal?.ContentId);
            var levelsUnlocked = goalStats?.UnlockedItems();

            if (levelsUnlocked != null && levelsUnlocked.Any())
            {
                var numLevelsUnlocked = levelsUnlocked.Count;
            }
            return goalSummaries;
        }

        /// <summary>
        /// Returns the inactive text when there is no goal. Within the goal's date range it returns
        /// the number of days elapsed, and after the target date it returns the completed text.
        /// Otherwise, for example when the current time falls before the goal's range, it returns
        /// null.
        /// </summary>
        protected virtual string GetStatusText(Goal goalContent, StepGoal goal)
        {
            if (goal == null)
            {
                return string.Format(AppResources.DailyTrackerStatusInactiveFormat, goalContent.DurationDays);
            }

            var currentTime = _timeProvider.CurrentDateTime;
            if (goal.IsDateWithinRange(currentTime))
            {
                // TimeSpan.Days counts whole days and drops any remainder. A start of 00:00 on day
                // 1 with a current time of 10:00 on day 4 gives 3.
                var targetDays = (currentTime - goal.StartDate.Value).Days;
                return string.Format(AppResources.DailyTrackerStatusFormat, targetDays, goalContent.DurationDays);
            }
            else if (goal.TargetDate != null && currentTime > goal.TargetDate)
            {
                // The "d" format is the current culture's short date pattern.
                var targetDate = goal.TargetDate.Value.ToString("d");
                return string.Format(AppResources.DailyTrackerStatusCompletedFormat, targetDate);
            }

            return null;
        }

        public async Task<GoalSummary> ActivateGoal(GoalSummary goalSummary)
        {
            // A null summary yields null. A summary that is already active is returned without
            // touching the repository.
            if (goalSummary == null) { return null; }
            if (goalSummary.IsActive) { return goalSummary; }

            // get current user
            var user = await _userService.GetUserDoc();
            // Without a user document nothing is created or saved.
            if (user == null)
            {
                return null;
            }

            // check for existing goal for today
            StepGoal activeGoal = null;
            var now = _timeProvider.CurrentDateTime;
            var startDate = now.TrimTime();

            // get goals that overlap with today - this is inclusive but we only want to match with the day it started.
            var overlappingGoals = await _repoService.GetGoalsByStartDateAsync<StepGoal>(now.Date, now.Date.AddDays(1), false, resultLimit: int.MaxValue, skip: 0, user);
            // A goal that merely overlaps today is not reused. The first one whose start date
            // equals today, ignoring time zone, is taken.
            if (overlappingGoals != null && overlappingGoals.Any())
            {
                activeGoal = overlappingGoals.FirstOrDefault(g => g.StartDate.HasValue && g.StartDate.Value.TrimTime().IsEqualIgnoringTimeZone(startDate));
                if (activeGoal == null)
                {
                    // goal for today already exists but does not match start date to activate - cannot activate yet.
                    throw new Exception("Existing FHIR goal found when trying to activate");
                }
            }

            // create new goal if no goal exists - may not be saved yet
            if (activeGoal == null)
            {
                // The new goal is built for this user, starting on the trimmed current date.
                activeGoal = new StepGoal(user, startDate);
            }

            // Status and content id are set before the save so the stored record carries both.
            activeGoal.SetStatusActive();
            activeGoal.GoalContentId = goalSummary.GoalContent.ContentId;
            await _repoService.SaveAsync(activeGoal);
            goalSummary.SetActiveGoal(activeGoal);

            // setup progress stats for this goal
            var stats = await _personalDataService.GetProgressStats(false);
            var goalStats = stats.GetGoalStats(goalSummary.GoalContent.ContentId);
            await _personalDataService.SaveProgressStats(stats);

            return goalSummary;
        }

        public async Task<GoalSummary> CancelGoal(GoalSummary goalSummary)
        {
            // The goal is only reloaded and cancelled when the summary holds an active goal. The
            // progress stats below are saved either way.
            if (goalSummary.ActiveGoal != null)
            {
                // fetch latest
                var latestGoal = await _repoService.GetAsync<StepGoal>(goalSummary.ActiveGoal.Id);
                if (latestGoal != null)
                {
                    latestGoal.SetStatusCancelled();
                    await _repoService.SaveAsync(latestGoal);
                }

                // The summary takes the reloaded copy, which is null if the repository no longer
                // has the goal.
                goalSummary.SetActiveGoal(latestGoal);
            }

            var stats = await _personalDataService.GetProgressStats(false);
            var goalStats = stats.GetGoalStats(goalSummary.GoalContent.ContentId);
            await _personalDataService.SaveProgressStats(stats);

            return goalSummary;
        }
    }
}
