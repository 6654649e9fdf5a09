/*
 * Connection states of a device, with ReadyToUse separate from plain Connected.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public enum DeviceStatus
    {
        Connected,
        Disconnected,
        ReadyToUse
    }
}
