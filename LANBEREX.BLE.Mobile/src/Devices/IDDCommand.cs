/*
 * Names each operation a caller can ask of the insulin pump, from priming and boluses through
 * templates, status reads, alarms and time.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
	/// <summary>
	/// Valid commands that the Insulin Delivery Plugin supports
	/// </summary>
	public enum IDDCommand
	{
		/// <summary>
		/// Default value meaning no command.
		/// </summary>
		None,
		StartPriming,
		StopPriming,
		SetBolus,
		CancelBolus,
		GetMaxBolusAmount,
		ReadBasalRateProfileTemplate,
		WriteBasalRateProfileTemplate,
		SetTBRAdjustment,
		CancelTBRAdjustment,
		GetTBRTemplate,
		SetTBRTemplate,
		SetInitialFillLevel,
		SetLowReservoirLevel,
		GetBasalTemplateDetails,
		ResetBasalTemplateStatus,
		ActivateBasalProfileTemplate,
		GetActivatedProfileTemplate,
		DeactivateBasalTemplates,
		GetActiveBolusIDs,
		GetActiveBolusDelivery,
		GetActiveBasalRateDelivery,
		RegisterForFaultEvents,
		AcknowledgeAlarm,
		DeactivateDevice,
		SetCurrentTime,
		GetCurrentTime,

		/// <summary>
		/// Ongoing monitoring commands, kept apart from the single requests above.
		/// </summary>
		MonitorBasalRateChanges,
		MonitorTBRChanges
	}
}
