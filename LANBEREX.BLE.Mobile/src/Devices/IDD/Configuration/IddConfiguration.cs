using LANBEREX.BLE.Mobile.Core;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Configuration
{
    /// <summary>
    /// A configuration of services, characteristics, and parameters for a diabetes specific device
    /// </summary>
    public class IddConfiguration
    {
        /// <summary>
        /// Multiplier that converts insulin units to the device's integer amounts
        /// </summary>
        public int UnitMultiplier { get; } = 20;

        /// <summary>
        /// Characteristic Ids of the specification
        /// </summary>
        public CharacteristicOptions CharacteristicOptions { get; set; } = new CharacteristicOptions();

        /// <summary>
        /// Device Parameters
        /// </summary>
        public BLEDeviceParameters DeviceParameters { get; set; } = new BLEDeviceParameters();
    }
}
