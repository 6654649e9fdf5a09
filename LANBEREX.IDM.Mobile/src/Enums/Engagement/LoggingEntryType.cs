/*
 * Kinds of engagement log entries: mood, activity, carbs, glucose.
 */
namespace LANBEREX.IDM.Mobile.Enums.Engagement
{
    public enum LoggingEntryType
    {
        MOOD,
        ACTIVITY_LEVEL,
        CARBS_LEVEL,
        BLOOD_GLUCOSE
    }
}
