/*
 * Holds a Bookmarked flag together with ContentId and ContentType strings, with no behavior.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class BookmankArticleMessage
    {
        public bool Bookmarked { get; set; }

        public string ContentId { get; set; }

        public string ContentType { get; set; }
    }
}
