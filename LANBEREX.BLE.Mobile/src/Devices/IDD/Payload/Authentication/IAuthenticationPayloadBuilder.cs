/*
 * Wraps raw bytes into a payload for an authentication data write.
 */
namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload.Authentication
{
    public interface IAuthenticationPayloadBuilder
    {
		byte[] BuildWriteDataPayload(byte[] data);
	}
}
