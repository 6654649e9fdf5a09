/*
 * Plain holder for device information strings; nothing is validated, so any field may be null.
 */
namespace LANBEREX.BLE.Mobile.Core.Services.DeviceInformationService
{
    public class DeviceInformation
    {
        public string SystemId { get; set; }

        public string ManufacturerName { get; set; }

        public string ModelNumber { get; set; }

        public string SerialNumber { get; set; }

        public string FirmwareVersion { get; set; }

        public string HardwareVersion { get; set; }
    }
}
