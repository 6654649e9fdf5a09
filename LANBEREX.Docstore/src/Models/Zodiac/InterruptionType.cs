/*
 * Interruption kinds; None comes first, so it is the zero default.
 */
namespace LANBEREX.Docstore.Models.Zodiac
{
    public enum InterruptionType
    {
        None,
        OverInfusion,
        Occlusion,
        EmptyReservoir
    }
}
