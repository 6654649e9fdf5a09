/*
 * Declares migrating stored documents to FHIR R4: counting all documents or those of one
 * DocBaseModel type, then migrating a type, with ServiceOptions and an auth key passed to each
 * call.
 */
using LANBEREX.Docstore;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Models;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public interface IFhirR4MigrationService
    {
        Task IntiateFhirR4Migration();
        Task<int> GetAllFhirDocumentCount(IdmUser user, ServiceOptions serviceOptions, string authKey);
        Task<int> GetDocumentCountForType<T>(string subjetcId, ServiceOptions serviceOptions, string authKey) where T:DocBaseModel;
        /// <summary>
        /// The new() constraint lets the migration create instances of T.
        /// </summary>
        Task MigrateToFhirR4<T> (IdmUser user, ServiceOptions serviceOptions, string authKey) where T:DocBaseModel, new();
    }
}
