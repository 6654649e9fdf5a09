/*
 * Menu entry for one setup step: its position, its title and data text, the phase it stands for,
 * and that phase's status.
 */
namespace LANBEREX.Docstore.Models.Zodiac.Bolus
{
    public class BolusCalculatorSetupPhasesMenu
    {
        public int Index { get; set; }
        public string PhaseTitle { get; set; }
        public string PhaseData { get; set; }

        public BolusCalculatorSetupPhase Phase { get; set; }
        public BolusCalculatorSetupStatus Status { get; set; }
    }
}
