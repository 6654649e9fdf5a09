/*
 * LowPower is 0, High 1 and Balanced 2; Low and Medium are aliases.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public enum ConnectionPriority
    {
        LowPower,
        High,
        Balanced,
        Low = LowPower,
        Medium = Balanced
    }
}
