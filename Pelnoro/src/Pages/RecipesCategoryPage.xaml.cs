/*
 * Recipe category page with the shared recipe search title, a back button, the floating button and
 * the bottom navigation bar. Once the view model reports a non-null Title, that title replaces the
 * default.
 */
using System.ComponentModel;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipesCategoryPage : BDContentPage<RecipeCategoriesViewModel>
    {
        public RecipesCategoryPage()
        {
            InitializeComponent();
            PageTitle = AppResources.RalrenorToolRecipeSearch;
            HasBackButton = true;
            DisplayFloatingButton();
            ShowBottomNav = true;
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // A null Title is skipped, which keeps whichever title was shown last.
            if (e.PropertyName == nameof(ViewModel.Title) && ViewModel.Title != null)
            {
                PageTitle = ViewModel.Title;
            }
        }
    }
}
