/*
 * Manager states numbered 0 to 5 in order; Null is the default value.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public enum DeviceManagerState
    {
        Null,
        Scanning,
        InitialPairing,
        Authenticating,
        Reconnecting,
        ReadyToUse
    }
}
