namespace LANBEREX.BLE.Mobile.Core.Services
{
	/// <summary>
	/// Different profile types the device supports
	/// </summary>
	public enum IDDTemplateType : byte
	{
		/// <summary>
		/// One byte on the wire; Undetermined is 0x0F, not zero.
		/// </summary>
		Undetermined = 0x0F,
		BasalRateProfileTemplate = 0x33,
		TBRTemplate = 0x3C,
		BolusTemplate = 0x55,
		ISFProfileTemplate = 0x5A,
		I2CHORatioProfileTemplate = 0x66,
		TargetGlucoseRangeProfileTemplate = 0x96
	}
}
