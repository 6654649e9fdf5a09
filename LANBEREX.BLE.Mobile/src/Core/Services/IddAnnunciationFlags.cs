namespace LANBEREX.BLE.Mobile.Core.Services {
	/// <summary>
	/// Different bit positions for determining which fields are available with an annunciation
	/// </summary>
	public enum IddAnnunciationFlags {
		/// <summary>
		/// Bit positions, not masks: test with (flags &gt;&gt; value) &amp; 1.
		/// </summary>
		AnnunciationPresent = 0,
		AuxInfo1Present = 1,
		AuxInfo2Present = 2,
		AuxInfo3Present = 3,
		AuxInfo4Present = 4,
		AuxInfo5Present = 5,
	}
}
