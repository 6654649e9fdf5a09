/*
 * Reminder kinds; each one carries a readable label in a Description attribute that code can read
 * through reflection.
 */
using System.ComponentModel;

namespace LANBEREX.IDM.Mobile.Model.Notifications
{
    public enum ReminderTypes
    {
        [Description("Insulin Reminder")]
        LogInsulin,
        [Description("Blood Sugar Reminder")]
        LogBloodSugar,
        [Description("Inject PRO Reminder")]
        InjectPROReminder,
        [Description("Site Rotation Reminder")]
        SiteRotationReminder
    }
}
