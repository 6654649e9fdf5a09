/*
 * Defines a list cell whose layout comes from compiled XAML and is built in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Goals.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditViewCell : ViewCell
    {
        public EditViewCell()
        {
            InitializeComponent();
        }
    }
}
