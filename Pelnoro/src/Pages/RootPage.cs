/*
 * Shows an animated splash screen without top navigation and then hands control to the view model
 * to navigate onward. Either constructor passes a navigation target, or null, to the view model's
 * OnNavigationStarted. Each time the page appears, a timed sequence of image fades and a slide
 * runs on the main thread. At the end, the page marks the animation as complete and calls GoNext
 * with the view model's InitialNavigationTarget.
 */
namespace Pelnoro.Pages
{
    using System;
    using System.Threading.Tasks;
    using LANBEREX.IDM.Mobile.ViewModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class RootPage : BDContentPage<RootPageViewModel>
    {
        public RootPage()
            : base(showTopNav: false, Color.White, topMarginForFullPage: false)
        {
            this.InitializeComponent();
            this.Padding = new Thickness(0);
            this.UseSafeAreaInset = false;
            this.ViewModel.OnNavigationStarted(null);
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves padding and safe-area settings as
        /// the base class sets them.
        /// </summary>
        public RootPage(Type navigationTarget)
            : base(showTopNav: false, Color.White, topMarginForFullPage: false)
        {
            this.InitializeComponent();
            this.ViewModel.OnNavigationStarted(navigationTarget);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.StartSplashAnimation();
        }

        /// <summary>
        /// The empty override means this page shows no connectivity message.
        /// </summary>
        protected override void DisplayNoInternetConnectivityMessage()
        {
        }

        private void StartSplashAnimation()
        {
            // The async lambda is queued on the main thread, so OnAppearing returns before the
            // animation finishes; the waits add up to about 2.8 seconds (200 + 1200 + 200 + 700 +
            // 500 ms) before navigation.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(200);
                await this.EmbassadorImage.FadeTo(1, 1200, Easing.Linear);
                await Task.Delay(200);
                var fadeOutImage = this.BGImageInitial.FadeTo(0, 700, Easing.CubicIn);
                var fadeInImage = this.BGImageFinal.FadeTo(1, 700, Easing.CubicOut);
                var slideUpImage = this.ByIxvinorImage.TranslateTo(0, 0, 700, Easing.Linear);
                var unHideImage = this.ByIxvinorImage.FadeTo(1, 700);
                // All four 700 ms animations start together, so the background cross-fades while
                // the bottom image slides into place and fades in.
                await Task.WhenAll(fadeOutImage, fadeInImage, slideUpImage, unHideImage);
                await Task.Delay(500);

                this.ViewModel.IsAnimationCompleted = true;
                await this.ViewModel.GoNext(this.ViewModel.InitialNavigationTarget);
            });
        }
    }
}
