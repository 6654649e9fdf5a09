/*
 * Runs a popup page that walks the user through a Bluetooth tutorial and a pairing flow, driven
 * entirely by the view model's TutorialState. OnAppearing binds the action button to the view
 * model's CommandNext and renders the current state. Each later TutorialState change notification
 * renders it again through InitTutorialView. That method queues the work on the main thread and
 * picks which labels, button text, image and progress dots to show. It uses SetTutorialViews to
 * choose between the two container views and InitSliderDots to build and colour the step
 * indicator.
 */
using System;
using System.ComponentModel;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Pelnoro.Pages
{
    /// <summary>
    /// ConnectBGDevicePage
    /// This is used for Tutorial and Pairing and Connecting BG device.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectBGDevicePage : BDFullPagePopup<ConnectBGDeviceViewModel>
    {
        public ConnectBGDevicePage() : base(false, true)
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Binding for the Commands
            pairingActionBtn.SetBinding(Button.CommandProperty, "CommandNext");
            // Rendering here makes the page show a state that was set before it appeared or while
            // it was hidden, since no change notification would arrive for that state.
            InitTutorialView();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);

            // Only TutorialState triggers a re-render. Every other property change is left to the
            // base class.
            switch (e.PropertyName)
            {
                case nameof(ViewModel.TutorialState):
                    InitTutorialView();
                    break;
            }
        }

        /// <summary>
        /// Initializes the tutorial view.
        /// </summary>
        public void InitTutorialView()
        {
            // The render is queued rather than run inline, so UI elements are touched on the main
            // thread even when the view model raises the change from a background thread. The
            // state is read when the queued action runs, not when it was queued.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (ViewModel.TutorialState)
                {
                    // The initial and Bluetooth-off states both show the Bluetooth container and
                    // hide all four tutorial messages. Only the initial state sets the heading and
                    // message texts.
                    case ConnectBGTutorialState.Intial:
                        SetTutorialViews(false);
                        lblTutorialMessageDefault.IsVisible = false;
                        lblTutorialMessageEnterCode.IsVisible = false;
                        lblTutorialMessageFailed.IsVisible = false;
                        lblTutorialMessageSuccess.IsVisible = false;
                        pairingActionBtn.Text = AppResources.ConnectBGDeviceStartPairing;
                        pairingActionBtn.IsVisible = true;
                        lblTutorialMessageHeading.Text = AppResources.ConnectBGDeviceTutorialMessageHeading;
                        lblTutorialMessage.Text = AppResources.ConnectBGDeviceTutorialMessage;
                        break;

                    case ConnectBGTutorialState.BluetoothOffView:
                        SetTutorialViews(false);
                        lblTutorialMessageDefault.IsVisible = false;
                        lblTutorialMessageEnterCode.IsVisible = false;
                        lblTutorialMessageFailed.IsVisible = false;
                        lblTutorialMessageSuccess.IsVisible = false;
                        pairingActionBtn.Text = AppResources.ConnectBGDeviceTryAgain;
                        pairingActionBtn.IsVisible = true;
                        // DisplayAlert returns a task that is not awaited, so the alert opens
                        // without blocking the rest of this render.
                        DisplayAlert(AppResources.BlueToothOffMessageHeader, AppResources.BlueToothOffMessage, AppResources.OkPopupButton);
                        break;

                    // OK, Setting, Pair, Searching and EnterPairingCode share a four-dot
                    // indicator, advancing the current dot from index 0 to 3.
                    case ConnectBGTutorialState.OK:
                        SetTutorialViews();
                        lblTutorialMessageDefault.IsVisible = true;
                        lblTutorialMessageEnterCode.IsVisible = false;
                        lblTutorialMessageFailed.IsVisible = false;
                        lblTutorialMessageSuccess.IsVisible = false;
                        lblTutorialMessageDefault.Text = AppResources.BluetoothTutorialStateOKText;
                        pairingActionBtn.Text = AppResources.ConnectBGDeviceNext;
                        // Tracing InitSliderDots(4, 0): dot 0 is white with a Primary2Color
                        // border, and dots 1 to 3 get Accent4Color.
                        InitSliderDots(4, 0);
                        imgconnectDeviceTutorial.Source = "Accu_guide_ok.png";
                        break;

                    case ConnectBGTutorialState.Setting:
                        SetTutorialViews();
                        lblTutorialMessageDefault.IsVisible = true;
                        lblTutorialMessageEnterCode.IsVisible = false;
                        lblTutorialMessageFailed.IsVisible = false;
                        lblTutorialMessageSuccess.IsVisible = false;
                        lblTutorialMessageDefault.Text = AppResources.BluetoothTutorialStateSettingText;
                        pairingActionBtn.Text = AppResources.ConnectBGDeviceNext;
                        InitSliderDots(4, 1);
                        imgconnectDeviceTutorial.Source = "Accu_guide_settings.png";
                        break;

                    case ConnectBGTutorialState.Pair:
                        SetTutorialViews();
                        lblTutorialMessageDefault.IsVisible = true;
                        lblTutorialMessageEnterCode.IsVisible = false;
                        lblTutorialMessageFailed.IsVisible = false;
                        lblTutorialMessageSuccess.IsVisible = false;
                        lblTutorialMessageDefault.Text = AppResources.BluetoothTutorialStatePairText;
                        pairingActionBtn.Text = AppResources.ConnectBGDeviceNext;
                        InitSliderDots(4, 2);
                        imgconnectDeviceTutorial.Source = "Accu_guide_pair.png";
                        break;

                    case ConnectBGTutorialState.Searching:
                        SetTutorialViews();
                        lblTutorialMessageDefault.IsVisible = true;
                        lblTutorialMessageEnterCode.IsVisible = false;
                        lblTutorialMessageFailed.IsVisible = false;
                        lblTutorialMessageSuccess.IsVisible = false;
                        lblTutorialMessageDefault.Text = AppResources.BluetoothTutorialSearchingText;
                        // The action button is hidden while searching, so the user cannot advance
                        // until the view model changes the state.
                        pairingActionBtn.IsVisible = false;
                        // This stays on dot 2 like Pair, because searching is still part of
                        // the pairing step.
                        InitSliderDots(4, 2);
                        imgconnectDeviceTutorial.Source = "Accu_guide_pair.png";
                        break;

                    case ConnectBGTutorialState.EnterPairingCode:
                        SetTutorialViews();
                        lblTutorialMessageDefault.IsVisible = false;
                        lblTutorialMessageEnterCode.IsVisible = true;
                        lblTutorialMessageFailed.IsVisible = false;
                        lblTutorialMessageSuccess.IsVisible = false;
                        pairingActionBtn.IsVisible = false;
                        // With dot 3 current, dots 0 to 2 are drawn as completed in Primary2Color.
                        // This marks the last of the four steps.
                        InitSliderDots(4, 3);
                        imgconnectDeviceTutorial.Source = "Accu_guide_pairing_code.png";
                        break;

                    case ConnectBGTutorialState.Failed:
                        SetTutorialViews();
                        lblTutorialMessageDefault.IsVisible = false;
                        lblTutorialMessageEnterCode.IsVisible = false;
                        lblTutorialMessageFailed.IsVisible = true;
                        lblTutorialMessageSuccess.IsVisible = false;
                        // Passing zero slides makes both loops in InitSliderDots run zero times.
                        // The existing dots therefore keep the colours of the last step shown.
                        InitSliderDots(0, 0);
                        imgconnectDeviceTutorial.Source = "Accu_guide_pairing_failed.png";
                        pairingActionBtn.Text = AppResources.ConnectBGDeviceTryAgain;
                        pairingActionBtn.IsVisible = true;
                        break;

                    case ConnectBGTutorialState.Success:
                        SetTutorialViews();
                        lblTutorialMessageDefault.IsVisible = false;
                        lblTutorialMessageEnterCode.IsVisible = false;
                        lblTutorialMessageFailed.IsVisible = false;
                        lblTutorialMessageSuccess.IsVisible = true;
                        InitSliderDots(0, 0);
                        imgconnectDeviceTutorial.Source = "Accu_guide_pairing_success.png";
                        pairingActionBtn.Text = AppResources.ConnectBGDeviceFinish;
                        pairingActionBtn.IsVisible = true;
                        // The state is reset after the success visuals are set. If the view model
                        // raises PropertyChanged for this, InitTutorialView is queued again with
                        // Intial.
                        ViewModel.TutorialState = ConnectBGTutorialState.Intial;
                        break;

                    // States not listed here leave the page exactly as the previous render left
                    // it.
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Sets the views depending on the isActive.
        /// </summary>
        /// <param name="isActive">If set to true is active.</param>
        private void SetTutorialViews(bool isActive = true)
        {
            // Exactly one of the two containers is visible after each call. The default of true
            // selects the device tutorial container.
            if (isActive)
            {
                connectDeviceTutorialView.IsVisible = true;
                bluetoothTutorialView.IsVisible = false;
            }
            else
            {
                connectDeviceTutorialView.IsVisible = false;
                bluetoothTutorialView.IsVisible = true;
            }
        }

        /// <summary>
        /// Inits the slider dots.
        /// </summary>
        /// <param name="totalSlides">Total slides.</param>
        /// <param name="currentSlide">Current slide.</param>
        private void InitSliderDots(int totalSlides, int currentSlide)
        {
            // The dots are created only once, while the layout is still empty. The first call with
            // a nonzero count fixes how many exist, and later calls must not pass a larger count,
            // because the loop below reads Children[i] for every index up to totalSlides.
            if (dotLayout.Children.Count == 0)
            {
                for (int i = 0; i < totalSlides; i++)
                {
                    var frame = new Frame();
                    frame.Padding = new Thickness(0);
                    frame.Margin = new Thickness(0);
                    frame.HasShadow = false;
                    // A corner radius of about half of the 15-unit size renders each frame as a
                    // circle.
                    frame.WidthRequest = frame.HeightRequest = 15;
                    frame.CornerRadius = 8;
                    dotLayout.Children.Add(frame);
                }
            }

            for (int i = 0; i < totalSlides; i++)
            {
                // The cast assumes dotLayout holds only the Frames added above.
                var frame = (Frame)dotLayout.Children[i];

                // Dots before the current one are filled with Primary2Color to mark completed
                // steps. The current dot is white with a Primary2Color border, and later dots use
                // Accent4Color. Both resource keys must exist in the application resources as
                // Color values for these casts.
                if (i < currentSlide)
                {
                    frame.BackgroundColor = (Color)Application.Current.Resources["Primary2Color"];
                    frame.BorderColor = Color.White;
                }
                else if (i == currentSlide)
                {
                    frame.BackgroundColor = Color.White;
                    frame.BorderColor = (Color)Application.Current.Resources["Primary2Color"];
                }
                else
                {
                    frame.BackgroundColor = (Color)Application.Current.Resources["Accent4Color"];
                    frame.BorderColor = Color.White;
                }
            }
        }

        void OnSupportPageLinkClick(object sender, EventArgs e)
        {
        }
    }
}
