/*
 * Temporary basal rate adjustment fields; Flags holds raw bits such as those in
 * TBRAdjustmentFlags.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
	public interface ITBRAdjustment
	{
		byte Flags { get; set; }
		TBRValueType ValueType { get; set; }
		UInt16 Value { get; set; }
		UInt16 Duration { get; set; }
		byte TemplateNumber { get; set; }
		BasalDeliveryContext Context { get; set; }
	}
}
