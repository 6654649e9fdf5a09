/*
 * Nested enum of publish states; the outer class itself holds no data.
 */
namespace LANBEREX.Docstore.Content
{
    public class ContentPublishStatus
    {
        public enum Status
        {
            UNPUBLISHED,
            PUBLISHED,
            CHANGED,
            UNKNOWN
        }
        public ContentPublishStatus()
        {
        }
    }
}
