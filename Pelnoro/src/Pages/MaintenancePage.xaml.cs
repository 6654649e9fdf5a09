/*
 * Code-behind for a full-page popup bound to MaintenanceViewModel; it builds the XAML layout and
 * turns on system padding only on Android.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenancePage : BDFullPagePopup<MaintenanceViewModel>
    {
        public MaintenancePage() : base(true, true, false)
        {
            InitializeComponent();
            HasSystemPadding = Device.RuntimePlatform == Device.Android;
        }
    }
}
