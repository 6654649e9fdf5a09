using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.AsyncInitialization;
using static LANBEREX.Docstore.Models.ReferenceLookup;
using System.Net.Http;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    /// <summary>
    /// Looks up content documents, legal documents and reference lookup values.
    /// </summary>
    public interface IContentService
    {
        /// <summary>
        /// Contains the ReferenceType ID that the value is associated with
        /// </summary>
        /// <value>The content from reference lookusup.</value>
        Dictionary<string, string> ContentFromRefLookup { get; set; }

        /// <summary>
        /// Languages content may be shown in.
        /// </summary>
        List<string> GetContentLanguageList();

        /// <summary>
        /// We need this to do a quick lookup outside of an async call
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ReferenceLookupValue FindReferenceLookupById(string id);

        /// <summary>
        /// T must be a ContentDocument with a parameterless constructor so it can be created from
        /// the stored data.
        /// </summary>
        Task<T> FindContentById<T>(string id) where T : ContentDocument, new();

        Task<LegalDoc> GetLegalDocById(string id);

        Task<DocBaseModel> FindGenericContentById(string id);

        /// <summary>
        /// Reads a content item ahead of its use, so a queue can show it at once.
        /// </summary>
        Task PreloadContent(string id);

        Task<LegalDoc> GetTermsAndConditionsDocument();

        Task<LegalDoc> GetPrivacyDocument();

        Task<ArticleDoc> GetUserManual();

        Task<LegalDoc> GetCEMarkDetails();

        Task<LegalDoc> GetMedicalDisclaimerDocument();

        /// <summary>
        /// Synchronous form, returning the lookup text for an id.
        /// </summary>
        string GetStringFromReferenceLookup(string id);

        Task<ArticleDoc> GetContributorsContent();

        Task<LegalDoc> GetImprintDocument();

        /// <summary>
        /// Results are keyed by id.
        /// </summary>
        Task<Dictionary<string, ReferenceLookupValue>> FindContentByReferenceType(string category);

        Task<Dictionary<string, ReferenceLookupValue>> GetCategoriesFromReferenceKey();

        Task<Dictionary<string, ReferenceLookupValue>> GetQnACategories();

        /// <summary>
        /// Recipe categories under the given category.
        /// </summary>
        Task<Dictionary<string, ReferenceLookupValue>> GetRecipeCategoriesByReferenceKey(string category);
    }
}
