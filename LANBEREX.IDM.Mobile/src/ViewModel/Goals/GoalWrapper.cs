/*
 * Wraps a content goal for display, passing through its icon and name, with a completion flag and
 * its inverse.
 */
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
    public class GoalWrapper
    {
        public Goal Goal { get; set; }

        public string ActiveIconSvg => Goal.ActiveIconSvg;

        public string DisplayName => Goal.DisplayName;

        public bool HasCompletedGoal { get; set; }

        public bool HasNotCompletedGoal => !HasCompletedGoal;
    }
}
