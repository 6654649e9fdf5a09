using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Integration.Model;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LANBEREX.BLE.Mobile.Integration.Devices
{
    /// <summary>
    /// Captures, maintains knowledge of, discoverable devices and their endpoints
    /// This object must be accessed from the UI thread solely.
    /// </summary>
    public interface IDeviceManager
	{
		/// <summary>
		/// Available and connected devices are kept in separate collections, each with its own
		/// register calls.
		/// </summary>
		void RegisterModel (DeviceModel model);
		void UnregisterModel (DeviceModel model);

		void RegisterConnectedDevice (DeviceModel model);
		void UnregisterConnectedDevice (DeviceModel model);

		/// <summary>
		/// Categories and devices can also be listed by category.
		/// </summary>
		List<DeviceCategory> AvailableCategories ();

		List<DeviceModel> AvailableDevicesByCategory (DeviceCategory category);

		bool IsConnected (DeviceModel dev);

		/// <summary>
		/// Observable collections, so the UI sees changes as they happen; per the summary, access
		/// only from the UI thread.
		/// </summary>
		ObservableCollection<DeviceModel> AvailableDevices { get; }
		ObservableCollection<DeviceModel> ConnectedDevices { get; }

		/// <summary>
		/// Connects devices when the page appears.
		/// </summary>
		Task ExecuteConnectDevicesOnAppearing ();

    }
}
