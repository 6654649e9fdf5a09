/*
 * Declares access to goal content and history: unlocked and full goal lists, starting and
 * cancelling goals by id, clearing goal tags, and synchronous checks for insulin goals and a
 * completed assessment.
 */
using LANBEREX.Docstore.Content;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Goals
{
    public interface IGoalsService
    {
        Task<List<Goal>> GetUnlockedGoals();
        Task<GoalHistory> GetGoalHistory();
        Task<List<Goal>> GetAllGoalContent();
        bool CanShowInsulinGoals();
        Task ClearAllGoalsTags();
        bool HasCompletedAssessment();
        Task<GoalHistory> StartGoal(string goalId);
        Task<bool> CancelGoal(string goalId);
    }
}
