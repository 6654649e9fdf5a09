/*
 * Switches the status bar between transparent and popup styling.
 */
namespace LANBEREX.IDM.Mobile.Services
{
    public interface IStatusBarStyleService
    {
        void SetTransparentStatusBar();
        void SetStatusBarColorForPopup();
    }
}
