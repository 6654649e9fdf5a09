/*
 * Declares goal summary tracking: listing a goal's unlocked summaries, and activating or
 * cancelling a summary. Both of those return a GoalSummary.
 */
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Goals
{
    public interface IGoalTracker
    {
        Task<List<GoalSummary>> GetUnlockedSummaries(Goal goal);
        Task<GoalSummary> ActivateGoal(GoalSummary goalSummary);
        Task<GoalSummary> CancelGoal(GoalSummary goalSummary);
    }
}
