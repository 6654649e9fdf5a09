using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
	/// <summary>
	/// Different flags that are available when building a TBR
	/// </summary>
	[Flags]
	public enum TBRAdjustmentFlags : byte
	{
		/// <summary>
		/// Values are masks (1, 2, 4) and may be combined, e.g. 0x03 sends both the template number
		/// and the delivery context.
		/// </summary>
		TBRTemplateNumberPresent = 1 << 0,
		TBRDeliveryContextPresent = 1 << 1,
		ChangeTBR = 1 << 2
	}
}
