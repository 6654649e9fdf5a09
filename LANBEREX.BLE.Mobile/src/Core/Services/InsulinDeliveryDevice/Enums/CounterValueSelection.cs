/*
 * Picks whether a counter read reports its remaining or elapsed value.
 */
namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.Enums
{
	public enum CounterValueSelection : byte
	{
		Remaining = 0x0F,
		Elapsed = 0x33
	}
}
