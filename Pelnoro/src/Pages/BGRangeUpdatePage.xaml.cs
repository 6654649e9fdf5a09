/*
 * Provides a page that hosts the same range editor and leaves through the view model's back
 * command once the range saves without error.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GalaSoft.MvvmLight.Ioc;

using Pelnoro.Extensions;
using System.Runtime.CompilerServices;
using LANBEREX.IDM.Mobile.ViewModel.BGRange;

namespace Pelnoro.Pages
{
    public partial class BGRangeUpdatePage : BDContentPage<BGRangeUpdatePageViewModel>
    {
        public BGRangeUpdatePage() : base (false, Color.White)
        {
            InitializeComponent();
            viewBGRange.EnableUnitControls(true);
        }

        private void OnClickAcceptRange(object sender, EventArgs e)
        {
            // Accepting is ignored while the editor reports an error, so the page stays open.
            if (viewBGRange.Error)
            {
                return;
            }

            if (viewBGRange.SaveRange())
            {
                // Runs only after a successful save, so the page closes only when the range is
                // stored.
                ViewModel.GoBackCommand.Execute(null);
            }
        }
    }
}
