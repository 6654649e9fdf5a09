/*
 * Builds the goals assessment list and, once the user has ticked choices, starts one quiz load for
 * each selected choice plus a closing quiz. It then opens the workflow page with the first loaded
 * quiz and the rest queued. Navigation start rebuilds the choice list from feature flags and then
 * clears the goals tags. GoToWorkflowCommand reads the Selected flags that the cells set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Model.Content;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Goals;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
    public class GoalsAssessmentViewModel : BaseBDViewModel
    {

		protected IContentSelectorService ContentService;
        protected IGoalsService GoalsService;

		public ExclusiveRelayCommand GoToWorkflowCommand { get; set; }
		public List<AssessmentCellData> AssessmentChoices { get; set; }

        private bool hasSeenAssessment;

		public GoalsAssessmentViewModel ( IContentSelectorService contentService, IGoalsService goalsService ) {
			ContentService = contentService;
            GoalsService = goalsService;

			GoToWorkflowCommand = new ExclusiveRelayCommand ( GoToWorkflow );
		}

		public override void OnNavigationStarted ( object parameters ) {
			base.OnNavigationStarted ( parameters );

            SetupQuestions();
            GoalsService.ClearAllGoalsTags();
        }

        /// <summary>
        /// Choices 2 and 4 are always added. Choices 1, 3 and 5 depend on feature flags, so the
        /// list holds between two and five entries in a fixed order. Each entry pairs a resource
        /// text with a content id read from app configuration.
        /// </summary>
        protected void SetupQuestions()
        {
            AssessmentChoices = new List<AssessmentCellData>();

            bool hasInsulinDevice = GoalsService.CanShowInsulinGoals();
            if (IsBGLoggingAvailable)
                AssessmentChoices.Add(new AssessmentCellData(AppResources.GoalsAssessmentChoice1, ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-goals-assessment-choice-1")));

            AssessmentChoices.Add(new AssessmentCellData(AppResources.GoalsAssessmentChoice2, ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-goals-assessment-choice-2")));

            if (IsStepsAvailable)
                AssessmentChoices.Add(new AssessmentCellData(AppResources.GoalsAssessmentChoice3, ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-goals-assessment-choice-3")));

            AssessmentChoices.Add(new AssessmentCellData(AppResources.GoalsAssessmentChoice4, ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-goals-assessment-choice-4")));

            if (hasInsulinDevice && IsInsulinLogEnabled)
                AssessmentChoices.Add(new AssessmentCellData(AppResources.GoalsAssessmentChoice5, ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-goals-assessment-choice-5")));

            // The property is assigned a new list instead of having items added in place, so
            // bindings only see the new list once this change is raised.
            RaisePropertyChanged(nameof(AssessmentChoices));
        }

		/// <summary>
		/// Selected choices keep their list order, and the closing quiz is always added last. For
		/// example, if choices 1 and 3 are picked, the tasks are [q1, q3, complete]: q1 becomes the
		/// workflow and [q3, complete] the queue. If none are picked, the closing quiz alone is the
		/// workflow.
		/// </summary>
		protected void GoToWorkflow () {

			List<Task> workflowTasks = new List<Task>();

			foreach ( var answer in AssessmentChoices ) {
				if(answer.Selected) {
					workflowTasks.Add(ContentService.GetDisplayedQuiz(answer.WorkflowId));
				}
			}
			workflowTasks.Add(ContentService.GetDisplayedQuiz(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-goal-assement-complete")));

			// The continuation runs even if a load faults; reading Result on a faulted task then
			// throws inside the continuation, navigation does not happen and the failure is logged.
			Task.WhenAll(workflowTasks).ContinueWith((task) => {

				var navigationParameters = new Dictionary<WorkflowNavigationParameters, object>();
                navigationParameters[WorkflowNavigationParameters.Workflow] = (workflowTasks[0] as Task<DisplayedQuiz>).Result;
                navigationParameters[WorkflowNavigationParameters.PopToRootOnDone] = true;
                navigationParameters[WorkflowNavigationParameters.CanEverGoBack] = false;

                // With only one task there is nothing to queue, and QueuedQuizzes is left unset.
                if(workflowTasks.Count > 1)
				{
                    List<DisplayedQuiz> queue = new List<DisplayedQuiz>();
                    for (int i=1; i<workflowTasks.Count; i++)
                    {
                        queue.Add((workflowTasks[i] as Task<DisplayedQuiz>).Result);
                    }
                    navigationParameters[WorkflowNavigationParameters.QueuedQuizzes] = queue;
				}

                navigationParameters[WorkflowNavigationParameters.ShowCloseButton] = true;
                navigationService.NavigateTo<WorkflowPageViewModel>(navigationParameters, true, false);
                hasSeenAssessment = true;
            }).ContinueWithExceptionLogging("Error loading goals assessment questionnaires");
		}
	}

	/// <summary>
	/// Row model for one assessment choice. It carries the shown text, the content id whose quiz
	/// loads when the row is selected, and a text colour that follows the selection.
	/// </summary>
	public class AssessmentCellData : ObservableObject
	{
		public string Text { get; set; }
		public string WorkflowId { get; set; }

		protected bool _selected;
		/// <summary>
		/// Setting Selected switches the colour between two application resource colours and raises
		/// both properties, so bound text recolours along with the check state. The resources must
		/// exist in Application.Current, or the lookup fails.
		/// </summary>
		public bool Selected { get { return _selected; } set { _selected = value; TextSelectionColor = _selected ? (Color)Application.Current.Resources["Accent12Color"] : (Color)Application.Current.Resources["Primary2Color"]; RaisePropertyChanged("Selected"); RaisePropertyChanged("TextSelectionColor"); } }
		public Color TextSelectionColor { get; set; }

		public AssessmentCellData(string text, string workflowId)
		{
			Text = text;
			WorkflowId = workflowId;
			// Starts with the unselected colour without raising notifications, because the object
			// is not yet bound.
			TextSelectionColor = (Color)Application.Current.Resources["Primary2Color"];
		}
	}
}
