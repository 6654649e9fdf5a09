/*
 * Which view the goals page shows: the list, the assessment quiz, a spinner, or the active goal.
 */
namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
    public enum GoalsPageState
    {
        GoalsList,
        AssessmentQuiz,
        Spinner,
        ActiveGoal
    }
}
