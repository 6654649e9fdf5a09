/*
 * Builds a compiled XAML cell that binds to itself and sets up its viewBGRange child with unit
 * controls off and auto-save on.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileInfoBGRangeViewCell
    {
        public ProfileInfoBGRangeViewCell()
        {
            InitializeComponent();
            BindingContext = this;
            // viewBGRange is created by InitializeComponent, so these calls must come after it.
            viewBGRange.EnableUnitControls(false);
            viewBGRange.EnableAutoSave(true);
        }
    }
}
