/*
 * Gives every derived scanner view more thorough decoding (TryHarder) and the platform's native
 * scanner.
 */
using ZXing.Net.Mobile.Forms;

namespace Pelnoro.Components.Scanning
{
    public abstract class BaseScannerView : ZXingScannerView
    {
        protected BaseScannerView() : base()
        {
            Options.TryHarder = true;
            Options.UseNativeScanning = true;

        }
    }
}
