/*
 * A resource dictionary of styles whose constructor fills it from the XAML tied to BaseStyles.
 */
namespace Pelnoro.Branding.Styles {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseStyles : ResourceDictionary {
        public BaseStyles () { __InitComponentRuntime (); }

        private void __InitComponentRuntime () {
            // Reads the markup associated with BaseStyles at runtime and adds its entries to this
            // dictionary.
            this.LoadFromXaml (typeof (BaseStyles));
        }
    }
}
