/*
 * Payloads to suspend insulin for a byte-sized duration or to resume it.
 */
namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    public interface IInsulinSuspensionPayloadBuilder
    {
		byte[] BuildSuspendInsulinPayload (byte duration);
		byte[] BuildResumeInsulinPayload ();
    }
}
