/*
 * Outcome of a controller call, such as registering a monitor.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
	public enum IDDControllerStatus
	{
		Unknown,
		Success,
		Ready,
		Busy,
		ControllerNull,
		DeviceNull,
		Disconnected,
		Invalid
	}
}
