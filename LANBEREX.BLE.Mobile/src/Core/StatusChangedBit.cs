/*
 * Single-bit masks, one per status area, that can be combined with bitwise OR. For example, 0x05
 * means TherapyControlState and ReservoirStatus.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public enum StatusChangedBit
    {
        TherapyControlState = 0x01,
        OperationalState = 0x02,
        ReservoirStatus = 0x04,
        AnnunciationStatus = 0x08,
        TotalDailyInsulinStatus = 0x010,
        ActiveBasalRateStatus = 0x20,
        ActiveBolusStatus = 0x40,
        HistoryEventRecorded = 0x80
    };
}
