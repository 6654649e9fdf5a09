/*
 * Saves a document from a URI and returns a string.
 */
namespace LANBEREX.IDM.Mobile.Services.Content
{
    public interface IPDFService
    {
        string SaveDocument(string uri);
    }
}
