/*
 * Reads standard Bluetooth Device Information characteristics and one vendor status byte from the
 * connected device through the inherited IDD request handler. Each read first sets the inherited
 * characteristicId field and then calls ReadCharacteristic, so reads must not overlap. The awaits
 * in ReadDeviceInformation run them one after another. When DeveloperOptions.UseNewHardware is
 * off, no BLE read happens, and callers get "N/A" placeholders or null.
 */
namespace LANBEREX.BLE.Mobile.Core.Services.DeviceInformationService
{
    using System;
    using System.Threading.Tasks;

    using LANBEREX.BLE.Mobile.Core.Services.DeviceInformationService.Interfaces;
    using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
    using LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers;
    using LANBEREX.BLE.Mobile.Util;

    public class DeviceInformationService : BaseIddRequestHandler, IDeviceInformationService
    {
        /// <summary>
        /// Standard 16-bit Device Information UUID 0x180A expanded onto the Bluetooth base UUID, as
        /// are the characteristic UUIDs below.
        /// </summary>
        public const string ServiceUuid = "0000180A-0000-1000-8000-00805f9b34fb";

        private const string SystemIdUuid = "00002A23-0000-1000-8000-00805f9b34fb";
        private const string ManufacturerNameUuid = "00002A29-0000-1000-8000-00805f9b34fb";
        private const string SerialNumberUuid = "00002A25-0000-1000-8000-00805f9b34fb";
        private const string FirmwareRevisionUuid = "00002A26-0000-1000-8000-00805f9b34fb";
        private const string HardwareRevisionUuid = "00002A27-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// Tests bit 0 of the first byte read from the vendor characteristic in AssertTabRemoval.
        /// </summary>
        private const ushort FillTabDetectFlagMask = 0x01;
        private const ushort BatteryStatusFlagMask = 0x02;

        public DeviceInformationService(IBlePeripheralFactory peripheralFactory, IddConfiguration iddConfiguration) : base(peripheralFactory, iddConfiguration)
        {
        }

        public async Task<DeviceInformation> ReadDeviceInformation()
        {
            if (!DeveloperOptions.UseNewHardware)
            {
                return new DeviceInformation
                {
                    SystemId = "N/A",
                    ManufacturerName = "N/A",
                    ModelNumber = "N/A",
                    SerialNumber = "N/A",
                    FirmwareVersion = "N/A",
                    HardwareVersion = "N/A",
                };
            }
            
            var deviceInformation = new DeviceInformation
            {
                SystemId = await ReadDeviceProperty(SystemIdUuid),
                ManufacturerName = await ReadDeviceProperty(ManufacturerNameUuid),
                ModelNumber = "N/A", // Model not supported at this time.
                SerialNumber = await ReadDeviceProperty(SerialNumberUuid),
                FirmwareVersion = await ReadDeviceProperty(FirmwareRevisionUuid),
                HardwareVersion = await ReadDeviceProperty(HardwareRevisionUuid),
            };

            return deviceInformation;
        }

        public async Task<bool?> AssertTabRemoval()
        {
            if (!DeveloperOptions.UseNewHardware)
            {
                return null;
            }
            
            // Must be set before ReadCharacteristic, which reads whichever characteristic
            // characteristicId holds.
            characteristicId = Guid.Parse("B2A10002-3A15-426F-AEEE-DBF769CB39E6");

            var bleEvent = await ReadCharacteristic();

            var data = bleEvent.Data;
            // Null means the tab state is unknown, as on old hardware.
            if (data == null || data.Length == 0)
            {
                return null;
            }

            var value = data[0];
            var flags = value & FillTabDetectFlagMask;

            // A cleared bit reads as removed: byte 0x02 gives 0x02 & 0x01 = 0, so true, while 0x03
            // gives 1, so false.
            return flags == 0;
        }

        private async Task<string> ReadDeviceProperty(string propertyCharacteristicUuid)
        {
            // Sets the shared target that the following ReadCharacteristic call uses.
            characteristicId = Guid.Parse(propertyCharacteristicUuid);

            var bleEvent = await ReadCharacteristic();

            return ParseDeviceProperty(propertyCharacteristicUuid, bleEvent.Data);
        }

        private string ParseDeviceProperty(string propertyCharacteristicUuid, byte[] data)
        {
            // System ID is binary, so it goes through ToHexString with a "-" separator. Every
            // other property goes through ToAsciiString.
            return propertyCharacteristicUuid.Equals(SystemIdUuid) ? data.ToHexString("-")
                : data.ToAsciiString();
        }
    }
}
