using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FatalErrorPage : BDContentPage<FatalErrorViewModel>
    {
        /// <summary>
        /// Static error content with no navigation bar.
        /// </summary>
        public FatalErrorPage() : base(false, Color.White, false)
        {
            InitializeComponent();
        }
    }
}
