namespace LANBEREX.BLE.Mobile.Core.Services {
	/// <summary>
	/// Annunciations that the device supports 
	/// </summary>
	public enum IddAnnunciationState : byte {
		/// <summary>
		/// Null value
		/// </summary>
		Null = 0,
		/// <summary>
		/// Annunciations in an unknown
		/// </summary>
		Undetermined = 0x0F,
		/// <summary>
		/// Indiates that an annunciation is in a pending state.
		/// </summary>
		Pending = 0x33,
		/// <summary>
		/// Indicates that an annunciation is in a snoozed state. 
		/// </summary>
		Snoozed = 0x3C,
		/// <summary>
		/// Indiates that an annunciation is in a confirmed state.
		/// </summary>
		Confirmed = 0x55
	}
}
