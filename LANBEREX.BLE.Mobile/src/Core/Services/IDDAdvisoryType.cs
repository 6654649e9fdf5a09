/*
 * Advisory kinds whose values match the Expiring and ReservoirLow members of IDDAnnunciationType.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public enum IDDAdvisoryType{
        Expiring = 61455, // 0xF00F
        ReservoirLow = 102 // 0x66 
    }
}
