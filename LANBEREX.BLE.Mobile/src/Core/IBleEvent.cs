/*
 * Result of a BLE operation: a BleStatus, a message and GATT-level details.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public interface IBleEvent
    {
        BleStatus Status { get; }
        string Message { get; }
        BleGattStatus Details { get; }
    }
}
