/*
 * Loads a compiled XAML resource dictionary and exposes one shared instance, built on first read
 * of SharedInstance or taken from whichever instance was constructed last.
 */
using Xamarin.Forms;         
using Xamarin.Forms.Xaml;      

namespace Pelnoro.Branding.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontsLarge : ResourceDictionary
    {
        private static FontsLarge _sharedInstance;
        public static FontsLarge SharedInstance
        {
            get
            {
                if (_sharedInstance == null)
                {
                    _sharedInstance = new FontsLarge();
                }
                return _sharedInstance;
            }
        }
        public FontsLarge()
        {
            InitializeComponent();
            // Every construction overwrites the shared field, so SharedInstance returns the most
            // recently built dictionary, not necessarily the first.
            _sharedInstance = this;
        }
    }
}
