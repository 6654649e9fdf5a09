/*
 * Carries a single Url string, and nothing here checks its format.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class LoadExternalContentMessage
    {
        public string Url { get; set; }
    }
}
