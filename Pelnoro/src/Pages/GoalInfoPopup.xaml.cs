using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalInfoPopup : BDFullPagePopup<GoalInfoViewModel>
    {
        /// <summary>
        /// The goal passed in by navigation, with the button that starts it.
        /// </summary>
        public GoalInfoPopup() : base(true, false, false)
        {
            InitializeComponent();
        }
    }
}
