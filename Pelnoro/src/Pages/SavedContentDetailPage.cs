/*
 * Shows a saved-content detail page with a back button, using the view model's title as the page
 * title. Choosing an item in the article list runs the view model's ViewArticleDetailsCommand.
 */
namespace Pelnoro.Pages
{
    using LANBEREX.IDM.Mobile.ViewModel;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Forms.Xaml;
    using LANBEREX.Common.Mobile.Components;
    using Pelnoro.Components.Content;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedContentDetailPage : BDContentPage<SavedContentDetailViewModel>
    {
        public SavedContentDetailPage()
        {
            this.InitializeComponent();
            this.HasBackButton = true;
            this.PageTitle = this.ViewModel.Title;
            this.ArticleList.ItemSelectedCommand = this.ViewModel.ViewArticleDetailsCommand;
        }
    
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reading the title again on each appearance picks up any change the view model has
            // made since construction.
            this.PageTitle = this.ViewModel.Title;
        }
    }
}
