/*
 * Unpaired and Failed alias NotPaired, so all three compare equal.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public enum BLEPairedType
    {
        Paired=0,
        NotPaired=1,
        Unknown=2,
        Unpaired=NotPaired,
        Failed=NotPaired
    }
}
