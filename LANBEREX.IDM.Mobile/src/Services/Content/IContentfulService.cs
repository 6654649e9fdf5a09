/*
 * Fetches an article by entry id, either directly or from a content master with a language, backup
 * languages and a country, or parses one from JSON.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    public interface IContentfulService
    {
        Task<ContentfulArticle> GetArticle (string entryID);
        Task<ContentfulArticle> GetArticleFromContentMaster(string entryID, string language, System.Collections.Generic.List<string> backupLanguages, string country);
        ContentfulArticle GetArticleFromJson(JObject json);
    }
}
