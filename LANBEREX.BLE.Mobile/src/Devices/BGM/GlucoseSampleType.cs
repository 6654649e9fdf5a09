/*
 * Glucose sample kinds; only a reserved value and control are listed.
 */
namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public enum GlucoseSampleType 
	{
		Reserved = 0x00,
		Control = 0x0A
	}
}
