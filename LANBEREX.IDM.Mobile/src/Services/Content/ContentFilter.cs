using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    /// <summary>
    /// Content filters shared by the content listings.
    /// </summary>
    public static class ContentFilter
    {
        /// <summary>
        /// Content tagged for the DiGA program is kept only for users active in that program.
        /// </summary>
        public static List<T> FilterDigaContent<T>(bool isUserUnderDiGAProgramActive, List<T> items) where T : ContentDocument
        {
            if (isUserUnderDiGAProgramActive || items == null)
            {
                return items;
            }

            return items.Where(x => x.Tags == null || !x.Tags.Any(y => y?.Name == ReservedContentTags.DiGA1ProgramTag)).ToList();
        }
    }
}
