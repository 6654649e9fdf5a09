/*
 * Code-behind for a Xamarin.Forms view cell whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Goals.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalHistoryCategoryCell : ViewCell
    {
        /// <summary>
        /// InitializeComponent builds the cell's content from its XAML markup.
        /// </summary>
        public GoalHistoryCategoryCell() => InitializeComponent();
    }
}
