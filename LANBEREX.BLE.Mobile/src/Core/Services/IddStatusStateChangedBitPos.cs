using System;

namespace LANBEREX.BLE.Mobile.Core.Services {
	/// <summary>
	/// Different bit positions for determining state changes
	/// </summary>
	public enum IddStatusStateChangedBitPos : UInt16 {
		/// <summary>
		/// Contoller has paused or stopped insulin delivery
		/// </summary>
		TherapyControlStateChanged = 1 << 0,
		/// <summary>
		/// The device has changed state, i.e. off, preparing, etc.
		/// </summary>
		OperationalStateChanged = 1 << 1,
		/// <summary>
		/// The insulin reservoir has dipped into a warning zone
		/// </summary>
		ReservoirStatusChanged = 1 << 2,
		/// <summary>
		/// Incoming annunciations
		/// </summary>
		AnnunciationStatusChanged = 1 << 3,
		/// <summary>
		/// Basal and bolus delivery change/state/etc
		/// </summary>
		TotalDailyInsulinStatusChanged = 1 << 4,
		/// <summary>
		/// Basal delivery has changed
		/// </summary>
		ActiveBasalRateStatusChanged = 1 << 5,
		/// <summary>
		/// Bolus delivery has changed
		/// </summary>
		ActiveBolusStatusChanged = 1 << 6,
		/// <summary>
		/// A new event has occured in which the controller keeps a history log of
		/// </summary>
		HistoryEventRecorded = 1 << 7
	}
}
