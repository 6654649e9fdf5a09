/*
 * Opens a URL given as a string; the manner is up to implementers.
 */
namespace LANBEREX.IDM.Mobile.Services
{
    public interface IWebLinkHandler
    {
        void OpenLink(string url);
    }
}
