using System;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Services.Goals;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Resources.Bundles;

namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
    /// <summary>
    /// ViewModel for the screen to show details about a specific goal
    /// </summary>
    public class GoalStatusViewModel : BaseGoalsViewModel
    {
        private GoalSummary _goalSummary;
        private string _title;
        private readonly IGoalsService _goalsService;
        private string pageToRemove;

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                return _title;
            }
            private set
            {
                _title = value;
            }
        }

        /// <summary>
        /// Gets the delete goal command.
        /// </summary>
        /// <value>The delete goal command.</value>
        public ExclusiveRelayCommand DeleteGoalCommand { get; private set; }

        /// <summary>
        /// Gets the cancel goal command.
        /// </summary>
        /// <value>The cancel goal command.</value>
        public ExclusiveRelayCommand CancelGoalCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GoalStatusViewModel"/> class.
        /// </summary>
        /// <param name="goalsService">Goals repository.</param>
        public GoalStatusViewModel(IGoalsService goalsService)
        {
            _goalsService = goalsService;
            DeleteGoalCommand = new ExclusiveRelayCommand(OnDeleteGoal);
            CancelGoalCommand = new ExclusiveRelayCommand(OnCancelGoal);
        }

        /// <summary>
        /// Called when [cancel goal].
        /// </summary>
        private void OnCancelGoal()
        {
            navigationService.GoBack();
        }

        /// <summary>
        /// Called when [delete goal].
        /// </summary>
        private void OnDeleteGoal()
        {
            // The id is read before navigating back so the deletion still has it after the page
            // leaves; a summary with no active goal only navigates back.
            string goalId = _goalSummary.ActiveGoal?.Id;
            OnCancelGoal();

            if (goalId != null)
            {
                IRepositoryService repoService = IoCRegistry.Locate<IRepositoryService>();
                StepGoal stepGoal = repoService.Get<StepGoal>(goalId);
                if (stepGoal != null)
                {
                    repoService.Delete(stepGoal, "test");
                }
            }
        }

        /// <summary>
        /// Called when navigation to this view starts.
        /// </summary>
        /// <param name="parameters">Navigation parameters.</param>
        public override void OnNavigationStarted(object parameters)
        {
            // IsReady stays false until OnPageAppearing has removed the buildup page and set the
            // title.
            IsReady = false;
            base.OnNavigationStarted(parameters);
            NavigationParameter viewModelParams = parameters as NavigationParameter;
            _goalSummary = viewModelParams?.Goal;
            // With no goal passed there is nothing to show, so the screen returns at once;
            // OnPageAppearing then skips setting the title.
            if (_goalSummary == null)
            {
                navigationService.GoBack();
            }
            pageToRemove = viewModelParams?.ViewModelKeyToRemove;
        }

        public override void OnPageAppearing()
        {
            IsReady = false;
            base.OnPageAppearing();
            // must remove buildup pages last to avoid missing page error
            if (pageToRemove != null)
            {
                // A failed removal is only logged, so the page still becomes ready.
                try
                {
                    navigationService.RemovePage(pageToRemove);
                }
                catch (Exception ex)
                {
                    LogError("Error removing page " + pageToRemove, ex);
                }
            }
            // Cleared so the same page is not removed again on a later appearance.
            pageToRemove = null;
            if (_goalSummary != null)
            {
                // Set raises PropertyChanged for Title, which the private setter does not.
                Set(ref _title, _goalSummary.PrimaryText, "Title");
            }
            IsReady = true;
        }

        /// <summary>
        /// Used to get the ViewModel parameters
        /// </summary>
        public class NavigationParameter
        {
            /// <summary>
            /// Viewmodel key to remove from the viewmodel registry when remove page is called
            /// </summary>
            public string ViewModelKeyToRemove { get; set; }

            /// <summary>
            /// The goal to be displayed
            /// </summary>
            public GoalSummary Goal { get; set; }
        }
    }
}
