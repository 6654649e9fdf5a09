/*
 * Names basal template write scenarios, including two device rejections and a multi-write that
 * carries an empty rate.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
	//FOR TESTING ONLY
	public enum BasalTemplateTest
	{
		WriteTemplateFirstRate,
		WriteTemplateFirstRatePlausibilityCheckFailed,
		WriteTemplateFirstRateParameterOutOfRange,
		WriteTemplateMultiWriteFirstRateAndEmptyRate,
		WriteTemplateSecondRate,
		WriteTemplateThirdRate,
		WriteTemplateFourthRate,
	}
}
