/*
 * Code-behind for a build-time-compiled XAML view derived from SubViewBase, adding no behaviour of
 * its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelnoro.Components.DataVis;

namespace Pelnoro.Components.DataVis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistorySubView : SubViewBase
    {
        public HistorySubView()
        {
            // Builds the controls declared in the paired XAML; without this call the view stays
            // empty.
            InitializeComponent();
        }
    }
}
