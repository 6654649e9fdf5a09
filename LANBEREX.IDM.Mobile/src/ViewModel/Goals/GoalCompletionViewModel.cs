/*
 * Loads one goal's completion summary when its page is navigated to. The navigation parameter is
 * taken as a goal id and looked up in the goals service's history. The matching content item from
 * the content service supplies the display name and type, and the history entry supplies the count
 * of successful days. UpdateData runs in the background from OnNavigationStarted, with failures
 * logged rather than thrown.
 */
using LANBEREX.IDM.Mobile.Services.Goals;
using System;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using GalaSoft.MvvmLight.Command;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Common.Mobile.Core;
using GalaSoft.MvvmLight.Messaging;
using LANBEREX.IDM.Mobile.Messages;

namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
	public class GoalCompletionViewModel : BaseBDViewModel
    {
		private readonly IGoalsService _goalsService;
		private readonly IContentService _contentService;
		private readonly IRepositoryService _repoService;

		private int _numDays;
		private string _description;
		private string _goalType;

		public Goal Goal { get; set; }
		/// <summary>
		/// Fully qualified because this namespace declares its own GoalHistoryItem list model,
		/// which the bare name would otherwise resolve to.
		/// </summary>
		public LANBEREX.Docstore.Content.GoalHistoryItem GoalHistoryItem { get; set; }

		public int NumDays
		{
			get { return _numDays; }
			set
			{
				_numDays = value;
				RaisePropertyChanged(nameof(NumDays));
			}
		}

		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
				RaisePropertyChanged(nameof(Description));
			}
		}

		public string GoalType
		{
			get { return _goalType; }
			set
			{
				_goalType = value;
				RaisePropertyChanged(nameof(GoalType));
			}
		}

		public GoalCompletionViewModel(IGoalsService goalsService, IContentService contentService, IRepositoryService repoService)
		{
			_goalsService = goalsService;
			_contentService = contentService;
			_repoService = repoService;
        }

		public override void OnNavigationStarted(object param)
            => UpdateData(param as string).ContinueWithExceptionLogging("error updating goal");

        protected async Task UpdateData(string id)
        {
            var goalHistory = await _goalsService.GetGoalHistory();
            // Walking the history in reverse picks the last matching entry in AllHistory order; if
            // none matches, GoalHistoryItem keeps whatever value it held before.
            foreach (var goal in goalHistory.AllHistory().Reverse())
            {
                if (goal.GoalId == id)
                {
                    GoalHistoryItem = goal;
                    break;
                }
            }

            var goalItem = await _contentService.FindContentById<Goal>(GoalHistoryItem.GoalId);
            if (goalItem != null)
            {
                Goal = goalItem;
                Description = Goal.DisplayName;
                // Daily records are generated using the device's current UTC offset, so day
                // boundaries follow local time before successful days are counted.
                NumDays = GoalHistoryItem.CountSuccessDays(GoalHistoryItem.GenerateEffectiveDailies(DateTimeOffset.Now.Offset));
                GoalType = Goal.GoalType;
            }
            else
            {
                LogWarn("Goal is empty for id: " + GoalHistoryItem.GoalId);
            }
        }
    }
}
