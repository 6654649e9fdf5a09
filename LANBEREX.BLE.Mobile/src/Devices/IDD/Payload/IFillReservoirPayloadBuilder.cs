/*
 * Builds the payload for filling the reservoir with a unit count.
 */
namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
	public interface IFillReservoirPayloadBuilder
	{
		byte[] BuildFillDevicePayload(ushort units);
	}
}
