namespace LANBEREX.BLE.Mobile.Core.Services
{
	//See Table 3.4 about halfway down page
	public enum CCPOpCode
	{
		/// <summary>
		/// Values are the 16-bit opcodes written to the command control point; a response arrives
		/// under its own paired Rsp opcode.
		/// </summary>
		None = 0x0000,
		/// <summary>
		/// The generic response opcode, used for commands that have no dedicated Rsp value.
		/// </summary>
		ResponseCode = 0x0F55,

		/// <summary>
		/// Commands with no Rsp entry, such as this one, are answered through ResponseCode.
		/// </summary>
		SetTherapyControlState = 0x0F5A,

		// ** OPTIONAL **
		SetFlightMode = 0x0F66,

		// **MANDATORY** (only if at least one annunciation confirmation type is supported - **ASSUME ONLY ONE SUPPORTED @ TIME** )
		SnoozeAnnunciation = 0x0F69,
		/// <summary>
		/// Snooze and confirm each come with their own response opcode.
		/// </summary>
		SnoozeAnnunciationRsp = 0x0F96,
		ConfirmAnnunciation = 0x0F99,
		ConfirmAnnunciationRsp = 0x0FA5,

		ReadBasalRateProfileTemplate = 0x0FAA,
		ReadBasalRateProfileTemplateRsp = 0x0FC3,

		WriteBasalRateProfileTemplate = 0x0FCC,
		WriteBasalRateProfileTemplateRsp = 0x0FF0,

		SetTbrAdjustment = 0x0FFF,

		CancelTbrAdjustment = 0x1111,

		// ** OPTIONAL**
		GetTbrTemplate = 0x111E,
		GetTbrTemplateRsp = 0x1122,

		// ** OPTIONAL **

		SetTbrTemplate = 0x112D,

		SetTbrTemplateRsp = 0x1144,

		SetBolus = 0x114B,
		SetBolusRsp = 0x1177,

		CancelBolus = 0x1178,
		CancelBolusRsp = 0x1187,

		// ** OPTIONAL** 
		GetAvailableBolusTemplate = 0x1188,
		GetAvailableBolusTemplateRsp = 0x11B4,
		GetBolusTemplate = 0x11BB,
		GetBolusTemplateRsp = 0x11D2,
		SetBolusTemplate = 0x11DD,
		SetBolusTemplateRsp = 0x11E1,

		GetTemplateStatusAndDetails = 0x11EE,
		GetTemplateStatusAndDetailsRsp = 0x1212,

		ResetTemplateStatus = 0x121D,
		ResetTemplateStatusRsp = 0x1221,
		ActivateProfileTemplates = 0x122E,
		ActivateProfileTemplatesRsp = 0x1247,

		GetActivatedProfileTemplates = 0x1248,
		GetActivatedProfileTemplatesRsp = 0x1274,

		/// START PRIMING (1st response)
		StartPriming = 0x127B,

		/// STOP PRIMING (2nd response)
		StopPriming = 0x1284,

		/// <summary>
		/// Like StartPriming and StopPriming, this has no paired Rsp value in this enum.
		/// </summary>
		SetInitialReservoirFillLevel = 0x128B,

		ResetReservoirInsulinOperationTime = 0x12B7,
		ReadProfileTemplate = 0x12B8,
		ReadProfileTemplateRsp = 0x12D1,

		WriteProfileTemplate = 0x12DE,
		WriteProfileTemplateRsp = 0x12E2,

		ReadI2choRatioProfileTemplate = 0x12ED,
		ReadI2choRatioProfileTemplateRsp = 0x1414,

		WriteI2choRatioProfileTemplate = 0x141B,
		WriteI2choRatioProfileTemplateRsp = 0x1427,

		ReadTargetGlucoseRangeProfileTemplate = 0x1428,
		ReadTargetGlucoseRangeProfileTemplateRsp = 0x1441,

		/// <summary>
		/// The trailing numbers are the same opcodes written in decimal, e.g. 0x144E = 5198.
		/// </summary>
		WriteTargetGlucoseRangeProfileTemplate = 0x144E, // 5198
		WriteTargetGlucoseRangeProfileTemplateRsp = 0x1472, // 5234

		GetMaxBolusAmount = 0x147D, // 5245
		GetMaxBolusAmountRsp = 0x1482,  // 5250

		SetMaxBolusAmount = 0x148D,  // 5261
		/// <summary>
		/// Out of ascending order: 0x1717 is larger than the entries after it, so do not assume the
		/// values are sorted.
		/// </summary>
		SetLowReservoirLevel = 0x1717, // 5911
		DeactivateBasal = 0x14B1, // 5297
		DeactivateDevice = 0x150E, //5390
		/// <summary>
		/// Deactivating the device and acknowledging an alarm share the deactivate opcode; the
		/// selector byte after it tells them apart.
		/// </summary>
		AcknowledgeOrDeactivate = DeactivateDevice,
	}
}
