/*
 * Resource dictionary filled from its XAML, which is compiled at build time rather than parsed at
 * runtime.
 */
namespace Pelnoro.Branding.Styles {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseStyles : ResourceDictionary {

        public BaseStyles() {
            // Without this call the dictionary gets none of its XAML-defined entries.
            this.InitializeComponent();
        }
    }
}
