/*
 * Operators that choose which stored glucose records a record access request targets.
 */
namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public enum BGMDeviceRACPOperator : byte
	{
		Null = 0x00,
		AllRecords = 0x01,
		LessThanOrEqualTo = 0x02,
		GreaterThanOrEqualTo = 0x03,
		WithinRange = 0x04,
		FirstRecord = 0x05,
		LastRecord = 0x06
	}
}
