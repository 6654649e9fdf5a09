using Pelnoro.Components.Scanning;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using ZXing.Net.Mobile.Forms;

namespace Pelnoro.Pages
{
    /// <summary>
    /// Represents a page used for scanning devices or tokens with a camera and UPC or QR
    /// barcode.
    /// <br />
    /// <br />
    /// Uses ZXing.Net library.
    /// </summary>
    public partial class UpcScannerPage : BDContentPage<UpcScannerViewModel>
    {
        /// <summary>
        /// A private reference to the Bare Code Scanner
        /// </summary>
        private BaseScannerView _scannerView;

        /// <summary>
        /// A private reference to the Overlay View.
        /// </summary>
        private ZXingDefaultOverlay _overlay;

        /// <summary>
        /// The grid that holds the scanner view and its overlay.
        /// </summary>
        private Grid _scannerGridContainer;

        public UpcScannerPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A handler that is called when a QRCode/UPC is scanned.
        /// </summary>
        /// <param name="result"></param>
        private void _scannerView_OnScanResult(Result result)
        {
            // Codes scanned while an error message is showing are dropped, not queued for later.
            if (!ViewModel.IsShowingErrorMessage)
            {
                ViewModel.RelayScanResults(new ScannerEventArgs(result.Text));
            }
        }

        /// <summary>
        /// Called when this page is about to be visible to the user.
        /// Builds the scanner view and starts scanning.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            BuildScannerView();
            // BuildScannerView must run first, since SetupScanner uses _scannerView, which is null
            // on the first appearing.
            SetupScanner(true);
        }

        /// <summary>
        /// Enables or disables the Scanner depending on the bool passed in.
        /// </summary>
        /// <param name="enable"></param>
        private void SetupScanner(bool enable)
        {
            if (enable)
            {
                _scannerView.OnScanResult += _scannerView_OnScanResult;
            }
            else
            {
                _scannerView.OnScanResult -= _scannerView_OnScanResult;
            }

            // Scanning and analyzing are always switched together.
            _scannerView.IsScanning = enable;
            _scannerView.IsAnalyzing = enable;
        }

        /// <summary>
        /// Sets up the scanning UI and the scanner settings.
        /// </summary>
        private void BuildScannerView()
        {
            // A new scanner view replaces the old one on each appearing. The old view was
            // unsubscribed and stopped in OnDisappearing, so its handler is not attached twice.
            _scannerView = new BarCodeScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            _overlay = new ZXingDefaultOverlay
            {
                TopText = AppResources.UPCScannerOverlayTopText,
                BottomText = AppResources.UPCScannerOverlayBottomText,
            };

            _scannerGridContainer = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            _scannerGridContainer.Children.Add(_scannerView);
            // The overlay is added after the scanner view so it draws on top of the camera image.
            _scannerGridContainer.Children.Add(_overlay);

            // set the content of the page to be the barcode scanner and this page's overlay
            Content =  _scannerGridContainer;
        }

        /// <summary>
        /// Called when this page is no longer visible to the user.
        /// </summary>
        protected override void OnDisappearing()
        {
            // Unsubscribe and stop scanning before the base handler runs, so no result is relayed
            // once the page is leaving.
            SetupScanner(false);
            base.OnDisappearing();
        }
    }
}
