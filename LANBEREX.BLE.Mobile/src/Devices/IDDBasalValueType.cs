/*
 * Whether a temporary basal value is given in units or as a percentage.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
	public enum IDDBasalValueType
	{
		BasalUnits,
		Percentage
	}
}
