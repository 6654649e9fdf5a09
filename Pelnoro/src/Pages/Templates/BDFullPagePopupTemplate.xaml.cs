/*
 * Code-behind for a XAML-defined control template; its constructor does nothing but load the
 * compiled markup.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages.Templates
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class BDFullPagePopupTemplate : ControlTemplate
   {
      public BDFullPagePopupTemplate()
      {
         InitializeComponent();
      }
   }
}
