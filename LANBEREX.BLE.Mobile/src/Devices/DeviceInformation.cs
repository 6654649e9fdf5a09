/*
 * Holds a device's identifying text fields, with no logic or validation.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    public class DeviceInformation
    {
        public string Manufacturer { get; set; }
        public string ProductName { get; set; }
        public string DeviceName { get; set; }
        public string SerialNumber { get; set; }
        public string SupportNumber { get; set; }
    }
}
