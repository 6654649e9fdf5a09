/*
 * Recipe search results page that keeps its header in step with the view model. A non-null
 * SelectedCategory becomes the subtitle, and a non-null Title replaces the default search title
 * set in the constructor.
 */
using System.ComponentModel;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RecipeListPage : BDContentPage<RecipeListViewModel>
    {
        public RecipeListPage() : base(true, Color.White, false)
        {
            PageTitle = AppResources.RalrenorToolRecipeSearch;
            InitializeComponent();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // Null values are ignored, so clearing the category leaves the previous subtitle
            // showing.
            if (e.PropertyName == nameof(ViewModel.SelectedCategory) && ViewModel.SelectedCategory != null)
            {
                PageSubtitle = ViewModel.SelectedCategory;
            }
            if (e.PropertyName == nameof(ViewModel.Title) && ViewModel.Title != null)
            {
                PageTitle = ViewModel.Title;
            }
        }
    }
}
