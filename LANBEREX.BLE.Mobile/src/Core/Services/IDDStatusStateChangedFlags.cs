/*
 * One value per bit of the status-changed byte, 0x01 through 0x80; IDDStatusStateChanged uses
 * these same values as its bit masks, in the same order.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public enum IDDStatusStateChangedFlags : ushort
    {
        TherapyControlStateChanged = 0x01,
        OperationalStateChanged = 0x02,
        ReservoirStateChanged = 0x04,
        IsBolusSet = 0x08,
        IsBolusActive = 0x10,
        ActiveBasalRateStatusChanged = 0x20,
        IsBasalActive = 0x40,
        IsTBRActive = 0x80
    }
}
