/*
 * Reminder schedule choice: every day or a custom schedule.
 */
namespace LANBEREX.IDM.Mobile.Model.Notifications
{
    public enum DayTypes
    {
        Daily,
        Custom
    }
}
