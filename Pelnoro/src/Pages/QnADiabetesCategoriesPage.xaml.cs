/*
 * Sets up the Q&A categories screen: once its XAML is loaded, the page gets the shared Q&A title,
 * a back button, the floating button and the bottom navigation bar.
 */
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QnADiabetesCategoriesPage : BDContentPage<QnADiabetesCategoriesViewModel>
    {
        public QnADiabetesCategoriesPage()
        {
            InitializeComponent();
            PageTitle = AppResources.RalrenorToolQnA;
            HasBackButton = true;
            DisplayFloatingButton();
            ShowBottomNav = true;
        }
    }
}
