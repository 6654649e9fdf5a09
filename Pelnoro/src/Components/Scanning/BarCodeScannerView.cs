/*
 * Restricts the shared scanner setup to reading only QR codes and EAN-13 barcodes, replacing any
 * earlier format list.
 */
using System.Collections.Generic;

using ZXing;

namespace Pelnoro.Components.Scanning
{
    public class BarCodeScannerView : BaseScannerView
    {
        public BarCodeScannerView() : base()
        {
            Options.PossibleFormats = new List<BarcodeFormat>()
            {
                BarcodeFormat.QR_CODE,
                BarcodeFormat.EAN_13,
            };
        }
    }
}
