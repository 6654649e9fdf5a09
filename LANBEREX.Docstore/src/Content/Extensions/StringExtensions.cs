using LANBEREX.Content.Models;

namespace LANBEREX.Docstore.Content.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The id of the stored raw entry for a Contentful entry id, as Contentful.CreateId builds it.
        /// </summary>
        public static string CreateId(this string contentId)
        {
            return Contentful.CreateId(contentId);
        }
    }
}
