using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodSwapDetail : BDContentPage<FoodSwapDetailViewModel>
    {
        /// <summary>
        /// The swap article of one food, under the food's name.
        /// </summary>
        public FoodSwapDetail() : base(true, Color.White, false)
        {
            InitializeComponent();
            HasBackButton = true;
        }

        /// <summary>
        /// The title arrives with the navigation parameters, after the page is built.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            PageTitle = ViewModel.Title;
        }
    }
}
