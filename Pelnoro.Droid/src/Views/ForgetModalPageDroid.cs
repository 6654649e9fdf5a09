/*
 * Android OK/Cancel popup that, after loading its XAML and configuring the base template, shows
 * ViewModel.Instructions[0] in droidSteps.
 */
using Pelnoro.Pages.Popup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelnoro.Components;
using LANBEREX.IDM.Mobile.ViewModel.Popup;


namespace Pelnoro.Droid.Views
{
    public partial class ForgetModalPageDroid : OkCancelModalPage<ForgetModalViewModel>
    {
        public ForgetModalPageDroid() : base()
        {
            InitializeComponent();
            ConfigureTemplate(false);
            droidSteps.Text = ViewModel.Instructions[0];
        }
    }
}
