/*
 * Payloads to start priming with a unit count and to stop it.
 */
namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
	public interface IPrimingPayloadBuilder
    {
		byte[] BuildStartPrimingPayload (ushort units);
		byte[] BuildStopPrimingPayload ();
	}
}
