using LANBEREX.IDM.Mobile.Services.Goals;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System.Threading.Tasks;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services;
using LANBEREX.IDM.Mobile.Messages;
using Xamarin.Forms;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using GalaSoft.MvvmLight.Messaging;

namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
    /// <summary>
    /// Goal detail screen. Every display property derives from Goal and falls back to "" when Goal
    /// is null.
    /// </summary>
    public class GoalInfoViewModel : BaseGoalsViewModel
    {
        Goal _goal;

		public IStatusBarStyleService StatusBarStyleService => IoCRegistry.Locate<IStatusBarStyleService>();

		protected IContentSelectorService ContentSelector;

        /// <summary>
        /// The derived display properties have no backing fields, so they are all notified whenever
        /// Goal changes.
        /// </summary>
        public Goal Goal
        {
            get { return _goal; }
            set
            {
                _goal = value;
                RaisePropertyChanged(nameof(Goal));
                RaisePropertyChanged(nameof(TitleText));
                RaisePropertyChanged(nameof(DescriptionHtml));
                RaisePropertyChanged(nameof(SvgSource));
                RaisePropertyChanged(nameof(DurationDays));
            }
        }

        public string DurationDays
        {
            get { return Goal == null ? "" : Goal.DurationDays.ToString(); }
        }

        public string TitleText
        {
            get { return Goal == null ? "" : Goal.DisplayName; }
        }

        public string DescriptionHtml
        {
            get { return Goal == null ? "" : Goal.Description; }
        }

        public string SvgSource
        {
            get { return Goal == null ? "" : Goal.InactiveIconSvg; }
        }

        public ExclusiveAsyncCommand GoalSelectedCommand { get; private set; }

        public GoalInfoViewModel(IContentSelectorService contentSelector)
        {
            GoalSelectedCommand = new ExclusiveAsyncCommand(OnGoalSelected);
            ContentSelector = contentSelector;
        }

        /// <summary>
        /// Goal is read without a null check, so this command expects a Goal to have been passed in
        /// through navigation.
        /// </summary>
        private async Task OnGoalSelected(object parameter)
        {
            // GoalSelected is sent before the goal is actually started, so listeners get it even
            // if StartGoal then fails.
            messageQueue.Send<GoalMessage>(new GoalMessage { MessageType = GoalMessage.GoalMessageType.GoalSelected });
			ContentItem selectedItem = new ContentItem(Goal.ContentId);
			selectedItem.ContentType = Goal.ContentType;
			await IoCRegistry.Locate<IGoalsService>().StartGoal(selectedItem.ContentId);

			//Close Goal Detail Page after starting goal so the starting page is the Goal List
			GoBackCommand.Execute(null);

			if (Device.RuntimePlatform == Device.Android)
			{
				//Set Status Bar to Transparent Android. This is needed because the bottom tab
				//bar animates to black when switching from Dashboard to any other view
				StatusBarStyleService.SetTransparentStatusBar();
			}
		}

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            Goal = parameters as Goal;
        }
    }
}
