/*
 * Byte codes for an annunciation's state: undetermined, pending, snoozed or confirmed.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public enum IDDAnnunciationState : byte
    {
        Undetermined = 0x0f, //0000 1111
        Pending = 0x33, //0011 0011
        Snoozed = 0x3C, //0011 1100
        Confirmed = 0x55 //0101 0101
    }
}
