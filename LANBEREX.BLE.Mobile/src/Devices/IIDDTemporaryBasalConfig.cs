using System;

namespace LANBEREX.BLE.Mobile.Devices
{
	public interface IIDDTemporaryBasalConfig
	{
		/// <summary>
		/// Configuration for a temporary basal rate request.
		/// </summary>
		String Id { get; set;  }

		IDDBasalSetSource Source { get; set; }
		IDDBasalValueType ValueType { get; set; }

		/// <summary>
		/// By default TBR do not override current TBR, if one is running
		/// </summary>
		bool OverrideCurrentTBR { get; set; }

		/// <summary>
		/// Value and Duration are 16-bit unsigned, the same width as ITBRAdjustment.
		/// </summary>
		ushort Value { get; set; }

		ushort Duration { get; set; }
	}
}
