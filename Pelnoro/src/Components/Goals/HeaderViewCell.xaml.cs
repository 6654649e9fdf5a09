/*
 * Row cell for header items, its layout loaded from compiled XAML at construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Goals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderViewCell : ViewCell
    {
        public HeaderViewCell()
        {
            InitializeComponent();
        }
    }
}
