/*
 * A control template whose visual tree is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BDContentPageTemplate : ControlTemplate
    {
        public BDContentPageTemplate()
        {
            // Loads the XAML-defined content into this template when it is constructed.
            InitializeComponent();
        }
    }
}
