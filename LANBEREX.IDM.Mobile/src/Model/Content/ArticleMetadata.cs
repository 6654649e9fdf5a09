/*
 * Pairs an ArticleDoc with an IsViewed flag, which defaults to false.
 */
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class ArticleMetadata
    {
        public ArticleDoc Article { get; set; }
        public bool IsViewed { get; set; }
    }
}
