using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    /*
     See LANBEREX.BLE.Mobile.Core.Services.IIDDHistoryData - interface has most documentation.
     */

    public class IDDHistoryData : BLECharacteristic, IIDDHistoryData
    {
        /// <summary>
        /// Standard GATT UUID for IDD History Data.
        /// </summary>
        public const string IDD_HISTORY_DATA = "00002B28-0000-1000-8000-00805f9b34fb";
        public const string TAG = "IDDHistoryData";

        private IBLEPeripheral _peripheral;         // A reference to the Peripheral that this characteristic is associated with

        /// <summary>
        /// Readable but not indicatable.
        /// </summary>
        public IDDHistoryData(IBLEPeripheral peripheral) : base(Guid.Parse(IDD_HISTORY_DATA), true, false) { // IS readable, NOT indicateable
            _peripheral = peripheral;
        }
        /*
         Invoked by the Peripheral Parser when a response to this characteristic arrives from the device
         see IIDDHistoryData for more info
        */
        public void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data) {
            System.Diagnostics.Debug.WriteLine("IDDHistoryData OnCharacteristicChanged ");
        }
    }
}
