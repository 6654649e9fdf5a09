using System.ComponentModel;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalsHome : BDContentPage<GoalsHomeViewModel>
    {
        /// <summary>
        /// Goals tab: the assessment prompt, the available goals or the active goal's list,
        /// whichever the view model's PageState names; the spinner stands for the Spinner state.
        /// </summary>
        public GoalsHome() : base(false, Color.White, false)
        {
            InitializeComponent();
            ContainerView = GoalsListView;
            ShowBottomNav = true;
            UpdatePageState();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            if (e.PropertyName == nameof(GoalsHomeViewModel.PageState))
            {
                // PageState may be set from a timer or task thread.
                Device.BeginInvokeOnMainThread(UpdatePageState);
            }
        }

        /// <summary>
        /// A tapped goal opens its preview.
        /// </summary>
        void OnAvailableGoalTapped(object sender, ItemTappedEventArgs e)
        {
            ViewModel.PreviewGoalCommand.Execute(((GoalWrapper)e.Item).Goal);
        }

        void UpdatePageState()
        {
            AssessmentView.IsVisible = ViewModel.PageState == GoalsPageState.AssessmentQuiz;
            AvailableGoalsView.IsVisible = ViewModel.PageState == GoalsPageState.GoalsList;
            GoalsListView.IsVisible = ViewModel.PageState == GoalsPageState.ActiveGoal;
            IsSpinnerShowing = ViewModel.PageState == GoalsPageState.Spinner;
        }
    }
}
