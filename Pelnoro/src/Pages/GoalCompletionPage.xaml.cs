using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalCompletionPage : BDFullPagePopup<GoalCompletionViewModel>
    {
        /// <summary>
        /// The goal just completed and its number of successful days, over confetti.
        /// </summary>
        public GoalCompletionPage() : base(true, false, false)
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Confetti.Start();
        }

        protected override void OnDisappearing()
        {
            Confetti.Stop();
            base.OnDisappearing();
        }
    }
}
