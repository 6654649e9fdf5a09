using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalHistoryPage : BDContentPage<GoalHistoryViewModel>
    {
        /// <summary>
        /// The goals of one type; tapping a goal expands or collapses its days.
        /// </summary>
        public GoalHistoryPage() : base(true, Color.White, false)
        {
            InitializeComponent();
            ContainerView = GoalHistoryListView;
            PageTitle = AppResources.GoalsHomeHistory;
            HasBackButton = true;
        }
    }
}
