using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalsAssessmentPage : BDContentPage<GoalsAssessmentViewModel>
    {
        public GoalsAssessmentPage() : base(true, Color.White, false)
        {
            InitializeComponent();
            HasBackButton = true;
        }

        /// <summary>
        /// A tap selects or clears the choice; its cell restyles from Selected.
        /// </summary>
        void OnChoiceTapped(object sender, ItemTappedEventArgs e)
        {
            var choice = (AssessmentCellData)e.Item;
            choice.Selected = !choice.Selected;
        }
    }
}
