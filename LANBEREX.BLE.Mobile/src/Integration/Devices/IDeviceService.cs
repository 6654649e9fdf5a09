using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Integration.Devices
{
	public interface IDeviceService
	{
		/// <summary>
		/// Configures the device, polymorphically. For manual configuration, follow this call with OnApearing, if asking for user input, why the user is doing it.
		/// </summary>
		/// <returns>The configure.</returns>
		Task<DeviceServiceResult> Configure();

		/// <summary>
		/// True once Configure has completed.
		/// </summary>
		bool IsConfigured { get; }

		/// <summary>
		/// Remove the device. Methods that alter configuration will be disabled until this task completes
		/// </summary>
		Task<DeviceServiceResult> Remove (string identifier);

		/// <summary>
		/// List of menu items provided by a particular service.
		/// </summary>
		List<DeviceMenuItem> MenuActions { get; }

		/// <summary>
		/// Executed when the page appears
		/// </summary>
		/// <returns>The appearing.</returns>
		Task OnAppearing();
		
	}
}
