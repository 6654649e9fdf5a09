/*
 * Meal timing relative to when a glucose reading was taken.
 */
namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public enum Meal
	{
		NotPreset = 0x00,
		Preprandial = 0x01,
		Postprandial = 0x02,
		Fasting = 0x03,
		Casual = 0x04,
		Bedtime = 0x05
	}
}
