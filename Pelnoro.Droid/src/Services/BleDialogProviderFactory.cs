using LANBEREX.BLE.Mobile.Core;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace Pelnoro.Droid.Services
{
    /// <summary>
    /// Gives the app's Bluetooth dialogs, as registered.
    /// </summary>
    public class BleDialogProviderFactory : IBLEDialogProviderFactory
    {
        public IBLEDialogProvider CreateDialogProvider()
        {
            return IoCRegistry.Locate<IBLEDialogProvider>();
        }
    }
}
