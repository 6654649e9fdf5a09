/*
 * Payloads to deactivate the device and to confirm or snooze an annunciation by instance id.
 */
namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
	public interface ISystemPayloadBuilder
	{
		byte[] BuildDeactivateDevicePayload();
		byte[] BuildConfirmAnnunciationPayload(ushort instanceId);
		byte[] BuildSnoozeAnnunciationPayload(ushort instanceId);
	}
}
