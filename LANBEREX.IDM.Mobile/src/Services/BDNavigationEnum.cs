/*
 * Navigation bar actions: back, close, none, or open settings.
 */
namespace LANBEREX.IDM.Mobile.Services
{
    public enum BDNavigationEnum
    {
        BACK,
        CLOSE,
        NONE,
        SETTINGS
    }
}
