/*
 * Glucose meter record access opcodes, covering both requests and the two response kinds.
 */
namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public enum BGMDeviceRACPOpCode : byte
	{
		ReportStoredRecords = 0x01,
		DeleteStoredRecords = 0x02,
		Abort = 0x03,
		ReportNumberOfStoredRecords = 0x04,
		NumberOfStoredRecordsResponse = 0x05,
		ResponseCode = 0x06,
	}
}
