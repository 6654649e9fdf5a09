/*
 * Shows the onboarding popup as a transparent full-page overlay. On Android only, it resets the
 * HTML label's size and font family. It also consumes the hardware back button, so back presses do
 * not close the popup.
 */
using System;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    public partial class OnboardingPopupPage : BDFullPagePopup<OnboardingPopupViewModel>
    {
        public OnboardingPopupPage() : base(false)
        {
            InitializeComponent();

            BackgroundColor = Color.Transparent;
            ContentLayout.BackgroundColor = Color.Transparent;

            if (Device.RuntimePlatform.Equals("Android"))
            {
                UpdateFontAttributes();
            }
        }

        void UpdateFontAttributes()
        {
            // The cast expects the "StandardFont" application resource to hold a double. A missing
            // key or a value of another type throws here.
            HTMLLabel.FontSize = (double)Application.Current.Resources["StandardFont"];
            HTMLLabel.FontFamily = FontAttributes.None.GetFontFamily();
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
