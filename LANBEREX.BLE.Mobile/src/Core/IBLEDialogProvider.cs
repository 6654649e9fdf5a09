/*
 * Result values and dialogs the BLE layer asks the app to show, such as location permission,
 * disabled location, disabled Bluetooth and forget-device prompts. Each dialog completes with a
 * DialogProviderResult. ShowDialog needs only the positive button text; the negative and neutral
 * texts are optional.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Core
{
    public enum DialogProviderResult
    {
        /// <summary>
        /// Positive, Negative and Neutral are 0, 1 and 2; Ok and Cancel share the values of the
        /// first two.
        /// </summary>
        Positive,
        Negative,
        Neutral,
        /// <summary>
        /// The names the app's dialogs use; Error means no button was chosen.
        /// </summary>
        Ok = Positive,
        Cancel = Negative,
        Error
    }

    public interface IBLEDialogProvider
    {
        Task<DialogProviderResult> ShowDialog(string title, string message, string positiveText, string negativeText = null, string neutralText = null);

        Task<DialogProviderResult> ShowLocationPermissionJustification();
        
        Task<DialogProviderResult> ShowLocationPermissionDenied();

        Task<DialogProviderResult> ShowLocationDisabled();

        Task<DialogProviderResult> ShowBluetoothDisabled(string deviceName);

        Task<DialogProviderResult> ShowForgetDevice(string title, List<string> messages, bool enableCancel);

    }
}
