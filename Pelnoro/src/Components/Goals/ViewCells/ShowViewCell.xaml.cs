using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Goals.ViewCells
{
    /// <summary>
    /// The row of the goals list that shows the goal history when tapped; HideViewCell hides it
    /// again.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowViewCell : ViewCell
    {
        public ShowViewCell()
        {
            InitializeComponent();
        }
    }
}
