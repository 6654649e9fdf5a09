/*
 * Marks whether a blood-glucose range value is the minimum or the maximum.
 */
namespace LANBEREX.IDM.Mobile.ViewModel.BGRange
{
    public enum BgRangeUnitType
    {
        MinUnit,
        MaxUnit
    }
}
