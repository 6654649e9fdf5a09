/*
 * Bolus calculator change kinds; Unknown is -1 and InitialSetup is the zero default.
 */
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
	public enum BolusCalculatorChangeType
	{
		Unknown = -1,
		InitialSetup = 0,
		TargetBgData = 1,
		MinimumBgData = 2,
		InsulinToCarbRatioData = 3,
		CorrectionFactorData = 4,
		DurationOfInsulinActionData = 5
	}
}
