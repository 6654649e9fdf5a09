/*
 * Byte codes for bolus types: undetermined, fast, extended and multiwave.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public enum IDDBolusType : byte
    {
        Undetermined = 0x0F,
        Fast = 0x33,
        Extended = 0x3C,
        Multiwave = 0x55
    }
}
