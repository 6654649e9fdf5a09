/*
 * Undefined aliases Null at 0, the default of an unset status.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public enum PeripheralStatus
    {
        Null = 0,
        Discovered,
        Connecting,
        Connected,
        Disconnected,
        Disconnecting,
        Unknown,
        Undefined = Null
    }
}
