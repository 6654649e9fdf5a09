/*
 * Handles one characteristic of a BLE peripheral. It turns indications for that characteristic on
 * and off through the peripheral's client characteristic configuration descriptor, and turns each
 * changed value into an IDDAnnunciationEventArgs raised through AnnunciationEvent. The registered
 * flag stops either call from reaching the peripheral again when the state already matches.
 */
using LANBEREX.BLE.Mobile.Internal;
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class IDDAnnunciationStatus : BLECharacteristic, IIDDAnnunciationStatus
    {
        public const string IDD_ANNUNCIATION_STATUS = "00002B22-0000-1000-8000-00805f9b34fb";
        private const string ClientCharacteristicConfigurationDescriptor = "00002902-0000-1000-8000-00805f9b34fb";

        public const string TAG = nameof(IDDAnnunciationStatus);
        /// <summary>
        /// Set only by the two registration methods, so it follows the calls made through this
        /// object.
        /// </summary>
        public bool IsRegisteredForIndicators { get; protected set; }

        public event EventHandler<IDDAnnunciationEventArgs> AnnunciationEvent;

        private IBLEPeripheral _peripheral;
        /// <summary>
        /// Only its notify/indicate timeout is used, for both registration calls.
        /// </summary>
        private BLEDeviceParameters _deviceParameters = new BLEDeviceParameters();

        public IDDAnnunciationStatus(IBLEPeripheral peripheral) : base(Guid.Parse(IDD_ANNUNCIATION_STATUS), false, true)
        {
            _peripheral = peripheral;
        }

        /// <summary>
        /// Returns true only when it actually asked the peripheral to enable indications; a repeat
        /// call returns false and does nothing.
        /// </summary>
        public bool RegisterForIndications()
        {
            BleLogger.Debug("IDDAnnunciationStatus RegisterForIndications ");
            if (!IsRegisteredForIndicators)
            {
                BleLogger.Debug("IDDAnnunciationStatus RegisterForIndications OK");
                IsRegisteredForIndicators = true;
                _peripheral.RegisterForNotifications(Guid.Parse(IDD_ANNUNCIATION_STATUS), Guid.Parse(ClientCharacteristicConfigurationDescriptor), true, _deviceParameters.NotifyIndicateTimeout);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors RegisterForIndications: it returns true only when the peripheral was called to
        /// turn indications off.
        /// </summary>
        public bool DeRegisterForIndications()
        {
            BleLogger.Debug("IDDAnnunciationStatus DeRegisterForIndications ");
            if (IsRegisteredForIndicators)
            {
                BleLogger.Debug("IDDAnnunciationStatus DeRegisterForIndications OK");
                IsRegisteredForIndicators = false;
                _peripheral.DeregisterNotification(Guid.Parse(IDD_ANNUNCIATION_STATUS), Guid.Parse(ClientCharacteristicConfigurationDescriptor), _deviceParameters.NotifyIndicateTimeout);
                return true;
            }
            return false;
        }

        /// <summary>
        /// When bit 0 of the first byte is set, the layout is flags in byte 0, instance id in bytes
        /// 1-2, type in bytes 3-4 and status in byte 5, so at least 6 bytes are needed; an empty
        /// array throws.
        /// </summary>
        public static IDDAnnunciationEventArgs DecodeAnnunciation(byte[] data)
        {
            var firstByte = data[0];
            IDDAnnunciationEventArgs eventArgs = new IDDAnnunciationEventArgs();
            int annunciationFlagPresentField = 0b00000001;
            // With bit 0 clear, the returned args keep their default values and the remaining
            // bytes are ignored.
            if ((firstByte & annunciationFlagPresentField) == 0b00000001)
            {
                eventArgs.Flags = firstByte;
                // Example: bytes 0x34, 0x12 at offsets 1 and 2 give 0x1234 on a little-endian
                // platform.
                eventArgs.InstanceId = BitConverter.ToUInt16(data,1); //lsb first
                eventArgs.Type = BitConverter.ToUInt16(data, 3);
                eventArgs.Status = data[5];
            }
            return eventArgs;
        }

        public void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data)
        {
            var notification = DecodeAnnunciation(data);
            // Handlers run synchronously on whatever thread delivers the change.
            AnnunciationEvent?.Invoke(this, notification);
        }

    }
}
