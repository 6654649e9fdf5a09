/*
 * Record access operator bytes, from Null = 0x00 through LastRecord = 0x06, selecting which stored
 * records a request covers.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public enum IDDDeviceRACPOperator : byte
    {
        Null = 0x00,
        AllRecords = 0x01,
        LessThanOrEqualTo = 0x02,
        GreaterThanOrEqualTo = 0x03,
        WithinRange = 0x04,
        FirstRecord = 0x05,
        LastRecord = 0x06
    }
}
