/*
 * Result codes a glucose meter returns for record access requests: one success value and eight
 * other outcomes.
 */
namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public enum BGMResponseCodes : byte
	{
		Success = 0x01,
		OpCodeNotSupported = 0x02,
		InvalidOperator = 0x03,
		OperatorNotSupported = 0x04,
		InvalidOperand = 0x05,
		NoRecordsFound = 0x06,
		AbortUnsuccessful = 0x07,
		ProcedureNotCompleted = 0x08,
		OperandNotSupported = 0x09
	}
}
