/*
 * Code-behind for a full-page welcome screen bound to WelcomePageViewModel that loads its XAML
 * layout and blocks back navigation.
 */
#region Using
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Pelnoro.Components.Buttons;
using static LANBEREX.IDM.Mobile.ViewModel.WelcomePageViewModel;

#endregion

namespace Pelnoro.Pages
{
    public partial class WelcomePage : BDContentPage<WelcomePageViewModel>
	{
        #region Lifecycle
        /// <summary>
        /// The base gets no navigation bar, on a white background.
        /// </summary>
        public WelcomePage()
            : base(showTopNav: false, topNavBackgroundColor: Color.White, topMarginForFullPage: false)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button does not
        /// leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;
        #endregion
    }
}
