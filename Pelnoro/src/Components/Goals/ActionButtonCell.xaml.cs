/*
 * Xamarin.Forms view cell whose content is built from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Goals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionButtonCell : ViewCell
    {
        public ActionButtonCell()
        {
            // Creates the children declared in XAML, so they exist before anything uses them.
            InitializeComponent();
        }
    }
}
