/*
 * Sets up a page with a back button, bottom navigation and a floating button, then copies the view
 * model's Title into PageTitle whenever that property changes.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentLibraryCategoryPage : BDContentPage<ContentLibraryCategoryViewModel>
    {
        public ContentLibraryCategoryPage()
        {
            InitializeComponent();
            HasBackButton = true;
            ShowBottomNav = true;
            DisplayFloatingButton();
        }

        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // A null Title is skipped, so the page keeps whatever PageTitle it already had.
            if (e.PropertyName == nameof(ViewModel.Title) && ViewModel.Title != null)
            {
                PageTitle = ViewModel.Title;
            }
        }
    }
}
