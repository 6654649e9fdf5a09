/*
 * A Xamarin.Forms page for saved content, backed by SavedContentViewModel, that takes its title
 * from the view model and shows a back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Pages.ValueConverters;
using Pelnoro.Components;
using Pelnoro.Branding;
using LANBEREX.IDM.Mobile;
using Pelnoro.Utils;
using LANBEREX.Common;
using Pelnoro.Services;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedContentPage : BDContentPage<SavedContentViewModel>
    {
        public SavedContentPage() : base(true, Color.White, false)
        {
            InitializeComponent();
            // Copies the view model's title once during construction rather than binding to it.
            PageTitle = ViewModel.Title;

            HasBackButton = true;
        }
    }
}
