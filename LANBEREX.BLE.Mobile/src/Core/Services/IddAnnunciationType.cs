using System;

namespace LANBEREX.BLE.Mobile.Core.Services {
	/// <summary>
	/// Annunciations that the device supports 
	/// </summary>
	public enum IddAnnunciationType : ushort {
		/// <summary>
		/// Null annunciation
		/// </summary>
		Null = 0,
		/// <summary>
		/// Device needs service and cannot self resolve
		/// </summary>
		SystemIssue = 0x0F,
		/// <summary>
		/// Device needs service and cannot self resolve
		/// </summary>
		MechanicalIssue = 0x33,
		/// <summary>
		/// The device has detected an issue with either the reservoir bridge or the patient site
		/// </summary>
		OcclusionDetected = 0x3C,
		/// <summary>
		/// Reservoir is in an error state and cannot deliver insulin
		/// </summary>
		ReservoirIssue = 0x55,
		/// <summary>
		/// Actual reservoir level has reached 0 units
		/// </summary>
		ReservoirEmpty = 0x5A,
		/// <summary>
		/// Actual level is at or below the low reservoir level.
		/// </summary>
		ReservoirLow = 0x66,
		/// <summary>
		/// Priming of the device did not go through properly
		/// </summary>
		PrimingIssue = 0x69,
		/// <summary>
		/// Techincal Battery depleted
		/// </summary>
		BatteryEmpty = 0xAA,
		/// <summary>
		/// Technical Battery level reaches a low level
		/// </summary>
		BatteryLow = 0xC3,
		/// <summary>
		/// User cancelled a Delivery in Progress Bolus
		/// </summary>
		BolusCanceled = 0x30C,
		/// <summary>
		/// Temporary Basal rate exceeded
		/// </summary>
		TBROver = 0x330,
		/// <summary>
		/// The user cancels a TBR remotely through the controller
		/// </summary>
		TBRCanceled = 0x33F,
		/// <summary>
		/// Max bolus amount exceeded
		/// </summary>
		MaxDelivery = 0x356,
		/// <summary>
		/// Time limit has reached
		/// </summary>
		InsulinSuspendTimeLimitReached = 0xF000,
		/// <summary>
		/// Overinfusion and the entries after it sit in the 0xF000 range and have no summaries.
		/// </summary>
		Overinfusion = 0xF00F,
		/// <summary>
		/// Insulin is older than 72 hours since first user fill
		/// </summary>
		InsulinAge72HRS = 0xF033,
		/// <summary>
		/// Follows on from the 72-hour insulin age entry above.
		/// </summary>
		InsulinAge79HRS = 0xF03C,
		InsulinAge80HRS = 0xF055,
		ReservoirNearlyEmpty = 0xF05A
	}
}
