using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    /*
     See LANBEREX.BLE.Mobile.Core.Services.IIDDFeatures - interface has most documentation.
     */

    public class IDDFeatures : BLECharacteristic, IIDDFeatures
    {
        /// <summary>
        /// Standard GATT UUID for IDD Features.
        /// </summary>
        public const string IDD_FEATURES = "00002B23-0000-1000-8000-00805f9b34fb";
        public const string TAG = "IDDFeatures";

        private IBLEPeripheral _peripheral;         // A reference to the Peripheral that this characteristic is associated with

        /// <summary>
        /// Built as neither readable nor indicatable, so the peripheral has nothing to deliver to
        /// it.
        /// </summary>
        public IDDFeatures(IBLEPeripheral peripheral) : base(Guid.Parse(IDD_FEATURES), false, false) { // NOT readable, NOT indicateable
            System.Diagnostics.Debug.WriteLine("Devnote: " + TAG + " not using this yet");
            _peripheral = peripheral;
        }
        /*
         Invoked by the Peripheral Parser when a response to this characteristic arrives from the device
         see IIDDFeatures for more info
        */
        public void OnCharacteristicChanged() {
            System.Diagnostics.Debug.WriteLine("Devnote: " + TAG + " not using this yet");
        }
    }
}
