/*
 * A full-page popup bound to the device category view model loads its XAML layout, then on iOS
 * makes the available-device list's row separators span the full width.
 */
using Pelnoro.Components;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceCategoryPage : BDFullPagePopup<LANBEREX.IDM.Mobile.ViewModel.DeviceCategoryViewModel>
    {
        public DeviceCategoryPage() : base(true, false, false)
        {
            InitializeComponent();
            // This must follow InitializeComponent, because that call creates
            // availableDeviceListView; before it the field is null.
            availableDeviceListView.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetSeparatorStyle(Xamarin.Forms.PlatformConfiguration.iOSSpecific.SeparatorStyle.FullWidth);
        }
    }
}
