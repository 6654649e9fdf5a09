/*
 * Loads a compiled XAML dictionary of small font resources and exposes one shared instance,
 * created on first access; constructing any instance replaces that shared reference.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Branding.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontsSmall : ResourceDictionary
    {
        static FontsSmall _sharedInstance;
        public static FontsSmall SharedInstance
        {
            get
            {
                if (_sharedInstance == null)
                {
                    _sharedInstance = new FontsSmall();
                }
                return _sharedInstance;
            }
        }
        public FontsSmall()
        {

            InitializeComponent();
            // After this, SharedInstance returns the most recently constructed dictionary, not
            // necessarily the first.
            _sharedInstance = this;

        }
    }
}
