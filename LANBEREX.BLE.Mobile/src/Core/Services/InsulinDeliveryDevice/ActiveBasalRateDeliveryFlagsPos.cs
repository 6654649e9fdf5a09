using System.Linq;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
	/// <summary>
	/// Determines the available data fields for the active basal rate delivery characteristic.
	/// </summary>
    public enum ActiveBasalRateDeliveryFlagsPos
    {
		/// <summary>
		/// Indicates whether Temp Basal Rate (TBR) is currently running or not
		/// </summary>
		TBRPresent,

		/// <summary>
		/// The TBR and associated template where both created from a basal template
		/// </summary>
		TBRTemplateNumberPresent,
		/// <summary>
		/// Identifies where the TBR/Basal was created from, either a pump, paired controller app, or remote CGM
		/// </summary>
		BasalDeliveryContextPresent
	}
}
