namespace LANBEREX.BLE.Mobile.Core.Services
{
	/// <summary>
	/// A single byte, so every value must stay within 0x00 to 0xFF.
	/// </summary>
	public enum ControlPointResponseCode : byte
	{
		None = 0x00,
		/// <summary>
		/// Success is 0x0F, not zero; a zero byte maps to None.
		/// </summary>
		Success = 0x0F,
		DeviceInFaultMode = 0x10,
		PrimeNoTab = 0x20,
		PrimeNoUserFill = 0x2F,
		OpCodeNotSupported = 0x70,
		InvalidOperand = 0x71,
		ProcedureNotCompleted = 0x72,
		ParameterOutOfRange = 0x73,
		ProcedureNotApplicable = 0x74,
		PlausibilityCheckFailed = 0x75,
		MaxBolusNumberReached = 0x76,
		/// <summary>
		/// The answer to a request for a bolus id that is not active.
		/// </summary>
		NoActiveBolusForBolusId = ParameterOutOfRange
	}
}
