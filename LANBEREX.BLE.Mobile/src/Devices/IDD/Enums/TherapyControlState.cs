/*
 * Therapy states whose values match IDDTherapyControlState's byte values one for one.
 */
namespace LANBEREX.BLE.Mobile.Devices.IDD.Enums
{
	public enum TherapyControlState
	{
		Undetermined = 0x0F,
		Stop = 0x33,
		Pause = 0x3C,
		Run = 0x55,
	}
}
