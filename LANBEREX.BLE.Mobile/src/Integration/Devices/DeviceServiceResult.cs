/*
 * Outcome of a device action: success, navigation and disconnect requests, and a message to
 * display.
 */
namespace LANBEREX.BLE.Mobile.Integration.Devices
{
	public class DeviceServiceResult
	{
        public bool IsSuccess { get; set; }
        public bool NavigateHomeRequested { get; set; }
		public bool DisconnectRequested { get; set; }
        public string MessageToDisplay { get; set; }
    }
}
