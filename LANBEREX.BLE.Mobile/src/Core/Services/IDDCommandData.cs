using System;
using LANBEREX.BLE.Mobile.Internal;
namespace LANBEREX.BLE.Mobile.Core.Services
{
    /*
     See LANBEREX.BLE.Mobile.Core.Services.IIDDCommandData - interface has most documentation.
     */

    public class IDDCommandData : BLECharacteristic, IIDDCommandData
    {
        /// <summary>
        /// Standard GATT UUID for IDD Command Data.
        /// </summary>
        public const string IDD_COMMAND_DATA = "00002B26-0000-1000-8000-00805f9b34fb";
        public const string TAG = "IDDCommandData";

        private IBLEPeripheral _peripheral;         // A reference to the Peripheral that this characteristic is associated with

        private BLEDeviceParameters _deviceParameters = new BLEDeviceParameters();

        public bool IsRegisteredForNotifications { get; protected set; }
        /// <summary>
        /// A settable delegate property, not an event. Assigning it replaces any previous handler.
        /// </summary>
        public EventHandler<IDDControlPointEventArgs<CCPOpCode>> IDDCommandDataEvent { get; set; }

        public IDDCommandData(IBLEPeripheral peripheral) : base(Guid.Parse(IDD_COMMAND_DATA), false, true) {
            _peripheral = peripheral;
        }

        /*
         Register for notifications - see IIDDCommandData for more info.
        */
        public bool RegisterForNotifications() {
            // Registers once. The final argument false asks for notifications rather than
            // indications, unlike the control point.
            BleLogger.Debug("IDDCommandData RegisterForNotifications ");
            if (IsRegisteredForNotifications == false) {
                BleLogger.Debug("IDDCommandData RegisterForNotifications OK");
                IsRegisteredForNotifications = true;
                _peripheral.RegisterForNotifications(Guid.Parse(IDD_COMMAND_DATA), Guid.Parse(BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG), false, _deviceParameters.NotifyIndicateTimeout);
                return true;
            }
            return false;
        }
        /*
         DeRegister for notifications - see IIDDCommandData for more info.
        */
        public bool DeRegisterForNotifications() {
            // Returns false and does nothing when not registered.
            BleLogger.Debug("IDDCommandData DeRegisterForNotifications ");
            if (IsRegisteredForNotifications == true) {
                BleLogger.Debug("IDDCommandData DeRegisterForNotifications OK");
                IsRegisteredForNotifications = false;
                _peripheral.DeregisterNotification(Guid.Parse(IDD_COMMAND_DATA), Guid.Parse(BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG), _deviceParameters.NotifyIndicateTimeout);
                return true;
            }
            return false;
        }
        /*
         When invoked the user has created and cached the CCP request - pass it onto then user to pass to the command control point characteristic to be sent to the device
        */
        public void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data) {
            System.Diagnostics.Debug.WriteLine("IDDCommandData OnCharacteristicChanged");
            // only handling ccp indications in the ccp characteristic.
            IDDCommandDataEvent?.Invoke(this, ControlPointUtil.DecodeControlDataToEventArgs<CCPOpCode>(CCPOpCode.None, data));
        }
    }
}
