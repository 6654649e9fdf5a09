using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicePage : BDContentPage<DeviceViewModel>
    {
        /// <summary>
        /// Settings sub-page: the connected devices, each with its disconnect button, then the
        /// devices and apps that can be added.
        /// </summary>
        public DevicePage() : base(true, Color.White, false)
        {
            InitializeComponent();
            PageTitle = ViewModel.Title;
            HasBackButton = true;
        }
    }
}
