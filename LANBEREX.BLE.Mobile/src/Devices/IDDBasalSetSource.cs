/*
 * Origin of a temporary basal rate setting: a wireless controller or a closed-loop CGM.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
	public enum IDDBasalSetSource
	{
		WirelessController,
		ClosedLoopCGM
	}
}
