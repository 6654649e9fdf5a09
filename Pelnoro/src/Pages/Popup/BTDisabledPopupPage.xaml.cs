/*
 * Popup page that loads its XAML, configures its template, and on iOS only fills two step labels
 * from the view model's instruction texts.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelnoro.Components;

namespace Pelnoro.Pages.Popup
{
    /// <summary>
    /// Displayed when user has their bluetooth disabled.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BTDisabledPopupPage : OkCancelModalPage<LANBEREX.IDM.Mobile.ViewModel.Popup.BTDisabledModalViewModel>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public BTDisabledPopupPage ()
		{
			// Must run first, since it creates step1 and step2.
			InitializeComponent ();
            ConfigureTemplate(false);

            // On other platforms both labels keep their XAML text.
            if (Device.RuntimePlatform == Device.iOS)
            {
                step1.Text = ViewModel.Instruction1;
                step2.Text = ViewModel.Instruction2;
            }
		}
	}
}
