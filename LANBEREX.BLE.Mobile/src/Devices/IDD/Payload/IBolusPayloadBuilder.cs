/*
 * Payloads to start a bolus by amount or to cancel one by id.
 */
namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    public interface IBolusPayloadBuilder
    {
		byte[] BuildSetBolusPayload (float amount);
		byte[] BuildCancelBolusPayload (int id);
	}
}
