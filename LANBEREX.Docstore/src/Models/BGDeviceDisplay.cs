/*
 * Display choices with explicit values 0 to 7, so reordering the members keeps their numbers.
 */
namespace LANBEREX.Docstore.Models
{
    public enum BGDeviceDisplay
    {
        Default = 0,
        CGM = 1,
        iOS = 2,
        Android = 3,
        HealthKit = 4,
        Legacy = 5,
        Blood = 6,
        MMOL = 7,
    }
}
