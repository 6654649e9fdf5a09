/*
 * Steps of reminder entry: the reminder type, the day type, the weekday, and the time of day.
 */
namespace LANBEREX.IDM.Mobile.ViewModel
{
    public enum NewReminderScreenEntryPhase
    {
        ReminderTypeSelection,
        DayTypeSelection,
        DayOfTheWeekSelection,
        TimeOfDateSelection
    }
}
