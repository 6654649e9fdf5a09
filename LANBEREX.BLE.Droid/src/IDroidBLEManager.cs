using Android.App;
using Android.Content;

namespace LANBEREX.BLE.Droid
{
    /// <summary>
    /// The Android side of the Bluetooth manager: the activity hands it the result of the request
    /// to enable Bluetooth.
    /// </summary>
    public interface IDroidBLEManager
    {
        void OnActivityResult(int requestCode, Result resultCode, Intent data);
    }
}
