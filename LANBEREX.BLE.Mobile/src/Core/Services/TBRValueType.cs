/*
 * How a temporary basal rate value is read: as an absolute amount or as a relative one.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
	public enum TBRValueType : byte
	{
		Undetermined = 0x0F,
		Absolute = 0x33,
		Relative = 0x3C
	}
}
