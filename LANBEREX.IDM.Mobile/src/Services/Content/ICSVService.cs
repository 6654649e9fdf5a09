/*
 * Saves a document from a URI and returns a string.
 */
namespace LANBEREX.IDM.Mobile.Services.Content
{
    public interface ICSVService
    {
        string SaveDocument(string uri);
    }
}
