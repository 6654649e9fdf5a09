/*
 * Builds the prompt shown when Bluetooth is off. It sets a fixed title and one generic message,
 * clears the cancel label on iOS, and on OK asks the Bluetooth manager to enable its services once
 * the inherited OK handling has run.
 */
using System.Diagnostics.CodeAnalysis;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.BLE.Mobile.Core;

namespace LANBEREX.IDM.Mobile.ViewModel.Popup
{
    public class BTDisabledModalViewModel : OkCancelModalViewModal
    {
        IBluetoothManager _bluetoothManager;
        /// <summary>
        /// Resolved from the IoC registry on first use and then cached in the field, so every later
        /// access reuses that same instance.
        /// </summary>
        IBluetoothManager BluetoothManager => _bluetoothManager ?? (_bluetoothManager = IoCRegistry.Locate<IBluetoothManager>());

        public string Instruction1 => AppResources.IOSControlCenterOpen;

        public string Instruction2 => AppResources.IOSControlCenterEnableBluetooth;

        public BTDisabledModalViewModel() : base()
        {
            // The inherited fields are assigned directly in the constructor, so the values are
            // already in place before any navigation parameters are applied.
            _title = AppResources.BluetoothRequestTitle;
            _messages = new System.Collections.ObjectModel.ObservableCollection<string>
            {
                AppResources.BluetoothRequestMessageGeneric
            };
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            //for iOS a custom button and two custom labels will display
            if (SystemInfo.IsIOSDevice())
            {
                // This runs after the base handler, so the null label is the final value for this
                // navigation whatever the base assigned before it.
                Set(nameof(CancelLabel), ref _cancelLabel, null, false);
            }

        }

        protected override void OnOkCommand()
        {
            base.OnOkCommand();
            //open system bluetooth settings
            BluetoothManager.EnableServices();
        }
    }
}
