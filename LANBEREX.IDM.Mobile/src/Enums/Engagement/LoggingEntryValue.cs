/*
 * A four-step engagement level scale, from NONE up to HIGH.
 */
namespace LANBEREX.IDM.Mobile.Enums.Engagement
{
    public enum LoggingEntryValue
    {
        NONE,
        LOW,
        MEDIUM,
        HIGH
    }
}
