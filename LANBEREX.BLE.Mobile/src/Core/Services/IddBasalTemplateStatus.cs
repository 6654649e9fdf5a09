namespace LANBEREX.BLE.Mobile.Core.Services {
	/// <summary>
	/// Statuses reported back when building a basal template
	/// </summary>
	public enum IddBasalTemplateStatus {
		/// <summary>
		/// Block added successfully
		/// </summary>
		Success,
		/// <summary>
		/// Null block set
		/// </summary>
		Null,
		/// <summary>
		/// Error created upon creation
		/// </summary>
		InitError,
		/// <summary>
		/// Invalid block set
		/// </summary>
		Invalid,
		/// <summary>
		/// The Controller cannot handle additional profile templates
		/// </summary>
		TemplateMaxExceeded,
		/// <summary>
		/// Maximum time blocks exceeded for template
		/// </summary>
		TimeBlockMaxExceeded,
		/// <summary>
		/// TBR exceeds the max total duration of 24 hours 
		/// </summary>
		DurationExceeded
	}
}
