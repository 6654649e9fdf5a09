/*
 * Reusable Xamarin.Forms view whose content comes from its paired XAML markup.
 */
using Pelnoro.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Pelnoro.Components
{
    public partial class CommonRefreshPage : ContentView
    {
        public CommonRefreshPage()
        {
            // Builds the child elements declared in that XAML.
            InitializeComponent();
        }
    }
}
