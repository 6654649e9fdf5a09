namespace LANBEREX.BLE.Mobile.Core.Services {
	/// <summary>
	/// Current state of operation the device performs
	/// </summary>
	public enum IddOperationalState : byte {
		/// <summary>
		/// Null value
		/// </summary>
		Null,
		/// <summary>
		/// Unknown sate
		/// </summary>
		Undetermined = 0x0F,
		/// <summary>
		/// One-byte codes; Null defaults to 0.
		/// </summary>
		Off = 0x33,
		Standby = 0x3C,
		Preparing = 0x55,
		Priming = 0x5A,
		Waiting = 0x66,
		Ready = 0x96
	}
}
