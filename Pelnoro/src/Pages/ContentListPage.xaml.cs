/*
 * Code-behind for a compiled-XAML page that copies its view model's title and selected category
 * into its own title and subtitle whenever those properties change.
 */
namespace Pelnoro.Pages
{
    using System.ComponentModel;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// The page to display list of articles
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentListPage : BDContentPage<LANBEREX.IDM.Mobile.ViewModel.ContentListViewModel>
    {
        public ContentListPage() : base(true, Xamarin.Forms.Color.White, false)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs the base handling first, then copies only non-null values, so a change to null
        /// keeps the earlier title or subtitle shown.
        /// </summary>
        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            if (e.PropertyName == nameof(this.ViewModel.SelectedCategory) && this.ViewModel.SelectedCategory != null)
            {
                this.PageSubtitle = this.ViewModel.SelectedCategory;
            }

            if (e.PropertyName == nameof(this.ViewModel.Title) && this.ViewModel.Title != null)
            {
                this.PageTitle = this.ViewModel.Title;
            }
        }
    }
}
