/*
 * Sets the completed-goal icon's AutomationId from the bound GoalWrapper's HasCompletedGoal value
 * whenever the cell's binding context changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using LANBEREX.IDM.Mobile.ViewModel.Goals;

namespace Pelnoro.Components.Goals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalsCell : ViewCell
    {
        public GoalsCell()
        {
            InitializeComponent();

            BindingContextChanged += BindingContextChangedHandler;
        }

        private void BindingContextChangedHandler(object sender, EventArgs e)
        {
            // A null context leaves the previous AutomationId in place.
            if (BindingContext == null) { return; }

            var goal = BindingContext as GoalWrapper;

            // E.g. a completed goal gives "GoalCompletedIconTrue".
            GoalCompletedIcon.AutomationId = $"GoalCompletedIcon{goal.HasCompletedGoal}";
        }
    }
}
