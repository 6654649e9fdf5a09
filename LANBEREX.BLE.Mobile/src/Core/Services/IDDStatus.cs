using System;
using LANBEREX.BLE.Mobile.Internal;
namespace LANBEREX.BLE.Mobile.Core.Services
{
    /*
     See LANBEREX.BLE.Mobile.Core.Services.IIDDStatus - interface has most documentation.
     */
    public class IDDStatus : BLECharacteristic, IIDDStatus
    {
        /// <summary>
        /// Standard GATT UUID for IDD Status.
        /// </summary>
        public const string IDD_STATUS = "00002B21-0000-1000-8000-00805f9b34fb";
        public const string TAG = "IDDStatus";

        /// <summary>
        /// Status is therapy state, operational state, 2-byte reservoir and a flags byte.
        /// </summary>
        private const int IDD_STATUS_BYTES_SIZE = 5;

        private IBLEPeripheral _peripheral;         // A reference to the Peripheral that this characteristic is associated with

        private BLEDeviceParameters _deviceParameters = new BLEDeviceParameters();

        public bool IsRegisteredForIndicators { get; protected set; }
        public event EventHandler<IDDStatusUpdateEventArgs> OnIDDStatusUpdate;

        public IDDStatus(IBLEPeripheral peripheral) : base(Guid.Parse(IDD_STATUS), false, true) {     // NOT readabke, IS indicateable
            _peripheral = peripheral;
        }

        /*
         Register for BOND notifications - see IIDDStatus for more info.
        */
        public bool RegisterForIndications() {
            BleLogger.Debug("IDDStatus RegisterForIndications ");
            if (IsRegisteredForIndicators == false) {
                BleLogger.Debug("IDDStatus RegisterForIndications OK");
                IsRegisteredForIndicators = true;
                // Tell the central to set the indicate bit on the status characteristic - preprogrammed IDs so we don't need to look it up
                _peripheral.RegisterForNotifications(Guid.Parse(IDD_STATUS), Guid.Parse(BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG), true, _deviceParameters.NotifyIndicateTimeout);
                return true;
            }
            return false;
        }

        /*
        DeRegister for BOND notifications - see IIDDStatus for more info.
        */
        public bool DeRegisterForIndications() {
            BleLogger.Debug("IDDStatus DeRegisterForIndications ");
            if (IsRegisteredForIndicators == true) {
                BleLogger.Debug("IDDStatus DeRegisterForIndications OK");
                IsRegisteredForIndicators = false;
                // Tell the central to unset the indicate bit on the status characteristic - preprogrammed IDs so we don't need to look it up
                _peripheral.DeregisterNotification(Guid.Parse(IDD_STATUS), Guid.Parse(BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG), _deviceParameters.NotifyIndicateTimeout);
                return true;
            }

            return false;
        }

        /*
         Invoked by the Peripheral Parser when a response to this characteristic arrives from the device
         see IIDDStatus for more info
        */
        public void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data) {
            // Any other length throws instead of decoding. Subscribers only ever see 5-byte
            // updates.
            if (data.Length == IDD_STATUS_BYTES_SIZE) {
                IDDStatusUpdateEventArgs enumResult = this.DecodeStatusUpdate(data);
                OnIDDStatusUpdate?.Invoke(this, enumResult);
            } else {
                throw new BLEException(BleStatus.GattSizeCheckFailed, IDD_STATUS);
            }
        }
        /*
         Decode the Status Byte array into the object
        */
        private IDDStatusUpdateEventArgs DecodeStatusUpdate(byte[] data) {
            IDDStatusUpdateEventArgs result = new IDDStatusUpdateEventArgs();
            result.TherapyState = (IDDTherapyControlState)data[0];
            result.OperationalState = (IDDOperationalState)data[1];
            // Bytes 2 and 3 are read in host order, little-endian on typical phones. For example,
            // 0x10 0x00 gives 16.
            result.ReserviorRemaining = BitConverter.ToUInt16(new byte[] { data[2], data[3] }, 0);
            result.Flags = data[4];
            return result;
        }

        /*
         Force a status read, any client registered for notification will get a copy of the result.
         see IIDDStatus for more info
        */
        public void StatusRead() {
            // The result arrives through OnCharacteristicChanged, so it reaches subscribers only
            // if it passes the size check.
            _peripheral.ReadCharacteristic(Guid.Parse(IDD_STATUS), _deviceParameters.CommandResponseTimeout);
        }

        public void ClearEventListeners() {
            OnIDDStatusUpdate = null;
        }
    }
}
