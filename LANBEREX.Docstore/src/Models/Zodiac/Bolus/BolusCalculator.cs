/*
 * Setup status and setup phase enums for the bolus calculator. Both start at 1, and each member
 * carries a Description equal to its own name. No member is 0, so a default-initialised value of
 * either enum matches no named member.
 */
namespace LANBEREX.Docstore.Models.Zodiac.Bolus
{
	public enum BolusCalculatorSetupStatus
	{
		[System.ComponentModel.Description("Ready")]
		Ready = 1,
		[System.ComponentModel.Description("NotReady")]
		NotReady = 2,
		[System.ComponentModel.Description("Complete")]
		Complete = 3
	}

	public enum BolusCalculatorSetupPhase
	{
		[System.ComponentModel.Description("TargetBG")]
		TargetBG = 1,
		[System.ComponentModel.Description("MinimumBG")]
		MinimumBG = 2,
		[System.ComponentModel.Description("InsulinToCarbRatio")]
		InsulinToCarbRatio = 3,
		[System.ComponentModel.Description("CorrectionFactor")]
		CorrectionFactor = 4,
		[System.ComponentModel.Description("DurationOfInsulinAction")]
		DurationOfInsulinAction = 5
	}
}
