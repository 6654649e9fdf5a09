// Stand-in for ZXing.Net.Mobile.Forms (not served by NuGet): a ZXingScannerView that holds its
// scanning options and state, and the default overlay with its top and bottom texts. The camera is
// the platform's: it hands each frame to AnalyzeFrame, which decodes it with the served ZXing.Net
// under the view's options and raises OnScanResult with what it finds. Not ZXing.Net.Mobile's code.
using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? TryHarder { get; set; }
        public bool UseNativeScanning { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();
        public bool IsScanning { get; set; }
        public bool IsAnalyzing { get; set; }

        /// <summary>
        /// Called by the platform with a camera frame. While scanning and analyzing, the frame is
        /// decoded for the formats in Options (all formats when none is named), and a barcode found
        /// is raised as OnScanResult.
        /// </summary>
        public void AnalyzeFrame(SKBitmap frame)
        {
            if (!IsScanning || !IsAnalyzing || frame == null)
            {
                return;
            }
            var reader = new BarcodeReaderGeneric();
            reader.Options.TryHarder = Options.TryHarder ?? false;
            if (Options.PossibleFormats != null && Options.PossibleFormats.Count > 0)
            {
                reader.Options.PossibleFormats = Options.PossibleFormats;
            }
            Result result;
            using (var pixels = frame.Copy(SKColorType.Bgra8888))
            {
                result = reader.Decode(new RGBLuminanceSource(pixels.Bytes, pixels.Width, pixels.Height,
                    RGBLuminanceSource.BitmapFormat.BGRA32));
            }
            if (result != null)
            {
                OnScanResult?.Invoke(result);
            }
        }
    }

    /// <summary>
    /// Shows TopText above and BottomText below the camera image.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        private readonly Label _topText = new Label { VerticalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Center };
        private readonly Label _bottomText = new Label { VerticalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.Center };

        public ZXingDefaultOverlay()
        {
            Children.Add(_topText);
            Children.Add(_bottomText);
        }

        public string TopText
        {
            get => _topText.Text;
            set => _topText.Text = value;
        }

        public string BottomText
        {
            get => _bottomText.Text;
            set => _bottomText.Text = value;
        }
    }
}
