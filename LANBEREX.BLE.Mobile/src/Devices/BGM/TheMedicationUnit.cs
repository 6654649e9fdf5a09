/*
 * Unit of a medication amount, by mass or by volume.
 */
namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public enum TheMedicationUnit 
	{
		UNIT_kg = 0x00,
		UNIT_l = 0x01
	}
}
