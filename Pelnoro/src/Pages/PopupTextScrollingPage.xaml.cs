/*
 * Shows either HTML text or a URL from the view model in the popup's HTML view, pushing each one
 * to the view whenever that view-model property changes.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    public partial class PopupTextScrollingPage : BDSemiFullPagePopup<PopupTextScrollViewModel>
    {

        public PopupTextScrollingPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the named MainContainer element.
            Container = MainContainer;

            HtmlView.NativeBackgroundColor = ((Color)Application.Current.Resources["PgBackgroundColor"]).ToHex();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);

            // A null or empty value is ignored, so the view keeps whatever it showed before.
            if (e.PropertyName == nameof(ViewModel.HtmlText) && !string.IsNullOrEmpty(ViewModel.HtmlText))
            {
                HtmlView.Source = ViewModel.HtmlText;
            }

            if (e.PropertyName == nameof(ViewModel.URL) && !string.IsNullOrEmpty(ViewModel.URL))
            {
                HtmlView.Url = ViewModel.URL;
            }
        }

    }
}
