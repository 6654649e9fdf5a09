using LANBEREX.BLE.Mobile.Integration.Model;

namespace LANBEREX.IDM.Mobile.Messages
{
    /// <summary>
    /// Carries the devices the device manager currently offers for use.
    /// </summary>
    public class DeviceManagerMessage
    {
        /// <summary>
        /// A collection of DeviceModels that are available for utilizing from the device manager.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DeviceModel> AvailableDevices { get; set; }
    }
}
