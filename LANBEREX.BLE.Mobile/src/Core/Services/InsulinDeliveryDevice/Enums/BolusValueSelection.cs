/*
 * Picks which bolus amount a status read reports.
 */
namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.Enums
{
	public enum BolusValueSelection : byte
	{
		Programmed = 0x0F,
		Remaining = 0x33,
		Delivered = 0x3C
	}
}
