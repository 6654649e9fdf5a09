/*
 * Groups saved content thumbnails under content-type keys and answers counts and lists per type or
 * per group of types. Every named property reads SavedContentGalleries and treats a missing key
 * and a null list alike as empty. Guides and GuideCount merge the "video" and "tutorial" keys. The
 * constructor starts both collections empty, so lookups work until a caller replaces them.
 */
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class SavedContentSummary
    {
        public ISet<string> SavedContentIDSet { get; set; }
        public IDictionary<string, IEnumerable<ContentThumbnail>> SavedContentGalleries { get; set; }

        public int HealthyLivingCount => GetCount("healthyLiving");
        public int ActivityCount => GetCount("activity");
        public int RecipeCount => GetCount("recipe");
        public int GuideCount => GetCount(new List<string>() { "video", "tutorial" });

        public IEnumerable<ContentThumbnail> Recipes => GetThumbnails("recipe");
        public IEnumerable<ContentThumbnail> Activities => GetThumbnails("activity");
        public IEnumerable<ContentThumbnail> HealthyLivings => GetThumbnails("healthyLiving");
        public IEnumerable<ContentThumbnail> Guides => GetThumbnails(new List<string>() { "video", "tutorial" });
        public IEnumerable<ContentThumbnail> Reports => GetThumbnails("report");

        public SavedContentSummary()
        {
            this.SavedContentIDSet = new HashSet<string>();
            this.SavedContentGalleries = new Dictionary<string, IEnumerable<ContentThumbnail>>();
        }

        /// <summary>
        /// Sums the per-type counts, so 2 videos and 3 tutorials give 5. A type listed twice is
        /// counted twice.
        /// </summary>
        public int GetCount(List<string> contentTypes)
        {
            int count = 0;
            foreach (var type in contentTypes)
            {
                count += GetCount(type);
            }

            return count;
        }

        public int GetCount(string type)
        {
            if (this.SavedContentGalleries.ContainsKey(type))
            {
                IEnumerable<ContentThumbnail> wrapper = this.SavedContentGalleries[type];
                if (wrapper == null) return 0;
                else return wrapper.Count();
            }

            return 0;
        }

        public IEnumerable<ContentThumbnail> GetThumbnails(List<string> contentTypes)
        {
            // Concat defers enumeration, so items come out type by type in list order. Each
            // gallery's sequence is read only when the result is enumerated.
            IEnumerable<ContentThumbnail> completeList = new List<ContentThumbnail>();
            foreach (var type in contentTypes)
            {
                IEnumerable<ContentThumbnail> thumbnails = GetThumbnails(type);
                completeList = completeList.Concat(thumbnails);
            }

            return completeList;
        }

        public IEnumerable<ContentThumbnail> GetThumbnails(string type)
        {
            if (this.SavedContentGalleries.ContainsKey(type))
            {
                // Turns a key stored with a null value into an empty sequence. Concat above throws
                // on a null argument.
                return this.SavedContentGalleries[type] ?? Enumerable.Empty<ContentThumbnail>();
            }

            return Enumerable.Empty<ContentThumbnail>();
        }
    }
}
