
/*
 * Carries the title and HTML page type for a settings page.
 */
namespace LANBEREX.IDM.Mobile.Model.Settings
{
    public class SettingsParams
    {
        public string PageTitle { get; set; }

        public SettingsHTMLPageType PageType { get; set; }
    }
}
