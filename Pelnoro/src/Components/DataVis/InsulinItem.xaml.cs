/*
 * Xamarin.Forms content view whose layout comes entirely from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.DataVis
{
    public partial class InsulinItem : ContentView
    {
        public InsulinItem()
        {
            // Loads the XAML-declared child controls into this view.
            InitializeComponent();
        }
    }
}
