/*
 * Filter kinds for glucose meter record access requests.
 */
namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public enum BGMDeviceRACPFilterTypes : byte
	{
		Reserverd = 0x00,
		SequenceNumber = 0x01,
		UserFacingTime = 0x02
	}
}
