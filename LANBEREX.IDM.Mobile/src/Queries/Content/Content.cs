/*
 * Two plain query objects, one carrying an article id and one a tutorial name.
 */
namespace LANBEREX.IDM.Mobile.Queries.Content
{
    public class ArticleQuery
    {
        public string Id { get; set; }
    }

    public class TutorialQuery
    {
        public string Name { get; set; }
    }
}
