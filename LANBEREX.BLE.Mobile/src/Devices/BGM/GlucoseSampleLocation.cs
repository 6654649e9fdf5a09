/*
 * Where a glucose sample came from, including a not-available value.
 */
namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public enum GlucoseSampleLocation 
	{
		Reserved = 0x00,
		Finger = 0x01,
		AlternateSite = 0x02,
		Earlobe = 0x03,
		ControlSolution = 0x04,
		NotAvailable = 0x0F
	}
}
