/*
 * Carries a single ArticleDoc reference and holds no logic of its own.
 */
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Messages
{
    public class ArticleViewedMessage
    {
        public ArticleDoc Article { get; set; }
    }
}
