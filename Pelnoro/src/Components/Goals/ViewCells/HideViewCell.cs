/*
 * Defines a list cell whose compiled XAML layout InitializeComponent builds each time a
 * HideViewCell is created.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Pelnoro.Components.Goals.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class HideViewCell : ViewCell
    {
        public HideViewCell()
        {
            InitializeComponent();
        }
    }
}
