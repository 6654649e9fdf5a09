/*
 * Picks which settings HTML page to show, from contact and legal pages to the app log and account
 * deletion.
 */
namespace LANBEREX.IDM.Mobile.Model.Settings
{
    public enum SettingsHTMLPageType
    {
        CONTACT_US,
        APP_VERSION,
        T_N_C,
        MEDICAL_DISCLAIMER,
        PRIVACY_NOTICE,
        APP_LOG,
        CPO_DOCUMENT,
        OPT_OUT,
        USER_MANUAL,
        CE_MARK,
        FAQS,
        CONTRIBUTORS,
        ACCOUNT_DELETION,
        IMPRINT
    }
}
