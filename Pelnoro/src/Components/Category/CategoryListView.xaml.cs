/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Category
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryListView : ContentView
    {
        public CategoryListView()
        {
            // Builds the view from its XAML markup.
            InitializeComponent();
        }
    }
}
