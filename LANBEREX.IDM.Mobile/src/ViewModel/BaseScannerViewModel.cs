/*
 * Base for scanner screens: a scan-complete callback arrives as the navigation parameter and is
 * kept in OnScanComplete, and ScannerEventArgs carries the scanned text back to that callback.
 */
using System;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public abstract class BaseScannerViewModel : BaseBDViewModel
    {
        public Action<object, ScannerEventArgs> OnScanComplete { get; set; }
        public ExclusiveRelayCommand ScanCompleteCommand;

        public override void OnNavigationStarted(object parameters)
        {
            // A handler typed for plain EventArgs fits OnScanComplete because Action is
            // contravariant in its parameters; any other parameter leaves the callback unchanged.
            if (parameters is Action<object, EventArgs> scanComplete)
            {
                OnScanComplete = scanComplete;
            }
        }
    }

    public class ScannerEventArgs : EventArgs
    {
        public ScannerEventArgs(string scannedValue)
        {
            ScannedValue = scannedValue;
        }

        public string ScannedValue { get; set; }
    }
}
