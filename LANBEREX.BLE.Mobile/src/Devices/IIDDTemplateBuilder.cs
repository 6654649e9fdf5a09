/*
 * Accumulates basal time blocks and builds a template from them, reporting each add as a status
 * such as an exceeded limit.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Devices
{
    public interface IIDDTemplateBuilder
    {
		List<BasalTimeBlock> Blocks { get; }
		IddBasalTemplateStatus AddTimeBlock (BasalTimeBlock block);
		IddBasalTemplateStatus AddTimeBlock (double duration, decimal rate);
		void ResetBuilder ();
		IDDTemplate BuildTemplate (string externalIdentifier = "");
    }
}
