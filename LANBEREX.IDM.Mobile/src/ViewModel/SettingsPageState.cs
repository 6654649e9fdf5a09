/*
 * Which content the settings page shows: HTML, the app log, the user pool, FAQs, or the CE mark.
 */
namespace LANBEREX.IDM.Mobile.ViewModel
{
    public enum SettingsPageState
    {
        Html,
        AppLog,
        UserPool,
        Faqs,
        CEMark
    }
}
