/*
 * Code-behind for another XAML-defined control template; building it runs InitializeComponent,
 * which loads the visual tree declared in its markup.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages.Templates
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class BDSemiFullPagePopupTemplate : ControlTemplate
   {
      public BDSemiFullPagePopupTemplate()
      {
         InitializeComponent();
      }
   }
}
