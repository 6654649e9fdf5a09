/*
 * Row cell whose layout comes from its compiled XAML, loaded by InitializeComponent when
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Goals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderCell : ViewCell
    {
        public HeaderCell()
        {
            InitializeComponent();
        }
    }
}
