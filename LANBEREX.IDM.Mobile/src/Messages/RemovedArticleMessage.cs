/*
 * Pairs an ArticleDoc with an IsArticleSaved flag, with no behavior.
 */
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Messages
{
    public class RemovedArticleMessage
    {
        public ArticleDoc Article { get; set; }

        public bool IsArticleSaved { get; set; }
    }
}
