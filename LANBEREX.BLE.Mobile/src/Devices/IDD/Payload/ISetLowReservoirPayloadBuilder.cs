/*
 * Payload that sets the unit level at which the reservoir counts as low.
 */
namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
	public interface ISetLowReservoirPayloadBuilder
	{
		byte[] BuildSetLowReservoirPayload(ushort units);
	}
}
