/*
 * Concentration unit flag for a glucose measurement, one of two values.
 */
namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public enum GlucoseUnit 
	{
		UNIT_kgpl = 0x00,
		UNIT_molpl = 0x01
	}
}
