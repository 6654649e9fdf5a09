/*
 * Declares settable defaults: flags for legal and login screens, the primary locale, and whether a
 * locale was selected.
 */
namespace LANBEREX.IDM.Mobile.Services.SystemService
{
    public interface IIDMDefaults
    {
        bool SkipLegal { get; set; }
        bool ShowLogin { get; set; }
        string PrimaryLocale { get; set; }
        bool IsLocaleSelected { get; set; }
    }
}
