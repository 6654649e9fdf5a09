using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.DeviceInformationService;
using LANBEREX.BLE.Mobile.Core.Services.DeviceInformationService.Interfaces;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;

namespace LANBEREX.BLE.Mobile.Devices
{
	public interface IIDDDeviceFactory
	{
		/// <summary>
		/// Returns the device currently in use.
		/// </summary>
		IIDDDevice GetCurrentDevice ();
		/// <summary>
		/// Creates a new current time accessor.
		/// </summary>
		ICTSCurrentTime CreateCurrentTime ();
		/// <summary>
		/// The device's IDD characteristics. Each call gives the same object for the same
		/// peripheral, and null while the device has no peripheral.
		/// </summary>
		IIDDCommandControlPoint CreateCommandControlPoint ();
		IIDDCommandData CreateCommandData ();
		IIDDStatus CreateIddStatus ();
		IIDDAnnunciationStatus CreateAnnuciationStatus ();
		IIDDStatusStateChanged CreateStatusChanged ();
		IIDDStatusReaderControlPoint CreateStatusReaderControlPoint ();
	}
}
