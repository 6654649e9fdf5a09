/*
 * Code-behind for a list cell whose layout comes from compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.DataVis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BgToolTip : ViewCell
    {
        public BgToolTip()
        {
            // Builds the views declared in the paired XAML; without this call the cell stays
            // empty.
            InitializeComponent();
        }
    }
}
