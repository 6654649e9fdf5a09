/*
 * Converts locally stored documents from the older DSTU2 FHIR format to FHIR R4, one document type
 * at a time, and reports progress as MigrationMessage updates on the message queue.
 * IntiateFhirR4Migration holds the service lock for the whole run and starts only once no legacy
 * documents remain, the first main sync has finished and the migration is not yet marked complete.
 * It first asks the server for the total document count, then calls MigrateToFhirR4 for each type
 * in a fixed order. Progress and per-type completion are kept in LocalPreferences under keys that
 * end with the user's Id, so an interrupted run resumes where it stopped.
 */
using LANBEREX.Docstore;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Serialization;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Utils;
using System;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public class FhirR4MigrationService : ServiceBase, IFhirR4MigrationService
    {
        /// <summary>
        /// Last computed progress value, shared by the successive MigrateToFhirR4 calls and written
        /// only there.
        /// </summary>
        double migrationStatusInPercentage;
        public async Task IntiateFhirR4Migration()
        {
            // Read before taking the lock, so this reflects the stored flag at the moment of the
            // call.
            bool isFhirR4MigrationRequired = !AppPreferencesService.IsFhirR4MigrationComplete();
            try
            {
                // Everything after this runs under the lock, and the finally block releases it
                // even when a step throws.
                await Lock();
                IdmUser user = await UserProfileService?.GetUserDoc();
                // Need to make sure that all the which has the legacy version of data migrated before its migrated to fhirr4. & is main sync is completed
                if(!BGEventDataService.DoWeHaveLegacyDocs() && 
                    (Docstore.DocstoreManager.IsFirstMainSyncCompleted || LocalPreferences.Get("FirstMainSync" + user.Id, false)) 
                    && isFhirR4MigrationRequired)
                {
                    // Progress starts at 0 only when the migration runs, so a skipped run leaves
                    // the UI as it was.
                    MessageQueue?.Send(new MigrationMessage() { Status = MigrationStatusType.OnGoing,
                                        MigrationStatusInPercentage = 0,
                                        IsFhiMigrationInProgess = true });
                    ServiceOptions serviceOptions = ConfigBuilder.GetAppConfiguration().GetJson("appconfiguration-service-options", (ServiceOptions)null);
                    string authKey = ConfigBuilder.GetAppConfiguration().GetString("management-auth-key", null);
                    // Recomputed from the server on every run and used as the denominator for the
                    // progress percentage.
                    int totalCount = await GetAllFhirDocumentCount(user, serviceOptions, authKey);
                    int docsProcessed = LocalPreferences.Get("FhirR4DocProcessed" + user.Id, 0);
                    // Saved to preferences because MigrateToFhirR4 reads the total from there
                    // rather than taking it as a parameter.
                    LocalPreferences.Set("FhirR4TotalCount" + user.Id, totalCount);
                    // Each call returns early for a type whose per-type flag is already set, so a
                    // run that failed part way skips the finished types on retry.
                    await MigrateToFhirR4<A1cEvent>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<BGEvents>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<ChatMessage>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<DoseEvent>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<GlucoseEvent>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<GlucoseEventDevice>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<GlucoseGoal>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<StepGoal>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<IdmMedicationOrder>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<IdmUser>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<InsulinEventDevice>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<MoodEvent>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<PatientDataReport>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<PhoneDevice>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<StepCountEvent>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<HealthPlatformDevice>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<CarbIntakeEvent>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<ExerciseEvent>(user, serviceOptions, authKey);
                    await MigrateToFhirR4<SurveyResponse>(user, serviceOptions, authKey);
                    // Sent only after every type has been processed; each per-batch update is
                    // capped at 99, which leaves 100 for this final message.
                    MessageQueue?.Send(new MigrationMessage() { Status = MigrationStatusType.Default,
                                        MigrationStatusInPercentage = 100,
                                        IsFhiMigrationInProgess = true });
                    // Reached only if no step above threw, so a failed run leaves the flag unset
                    // and the next call tries again.
                    await AppPreferencesService.UpdateFhirR4MigrationStatus(isUpdated: true);
                    CouchbaseSerializer.IsFhirR4UpgradeRequiredForFailedDocs = false;
                }
            }
            catch(Exception ex)
            {
                // The exception is logged and not rethrown, so the caller cannot tell a failed run
                // from a finished one.
                LogError("error in fhirR4Migration ", ex);
            }
            finally
            {
                ReleaseLock();
            }
        }
        /// <summary>
        /// Adds the server-side counts of all 19 migrated types. If a call throws, the sum gathered
        /// so far is returned, and a type whose own request fails adds 0.
        /// </summary>
        public async Task<int> GetAllFhirDocumentCount(IdmUser user, ServiceOptions serviceOptions, string authKey)
        {
            int docCount = 0;
            try
            {
                docCount += await GetDocumentCountForType<A1cEvent>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<BGEvents>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<ChatMessage>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<DoseEvent>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<GlucoseEvent>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<GlucoseEventDevice>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<GlucoseGoal>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<StepGoal>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<IdmMedicationOrder>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<IdmUser>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<InsulinEventDevice>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<MoodEvent>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<PatientDataReport>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<PhoneDevice>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<StepCountEvent>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<HealthPlatformDevice>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<CarbIntakeEvent>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<ExerciseEvent>(subjetcId: user.SubjectId, serviceOptions, authKey);
                docCount += await GetDocumentCountForType<SurveyResponse>(subjetcId: user.SubjectId, serviceOptions, authKey);
            }
            catch (Exception ex)
            {
                LogError("Unable to get document count for all FHIR documents", ex);
            }
            return docCount;
        }
        /// <summary>
        /// Builds a URL such as base +
        /// "/servicemanager/GetDocTypeCount?docType=a1cevent&amp;idmUserId=" + subject id for
        /// A1cEvent. It returns 0 when the request throws.
        /// </summary>
        public async Task<int> GetDocumentCountForType<T>(string subjetcId, ServiceOptions serviceOptions, string authKey) where T : DocBaseModel
        {
            int result = 0;
            try
            {
                string endPoint = serviceOptions?.BaseUrl?.Url + "/servicemanager/GetDocTypeCount?docType=" + typeof(T).Name.ToLower() + "&idmUserId=" + subjetcId;
                result = await RestService.Get<int>(endPoint, authKey, RestOptions.IgnoreAndLogFailure);
            }
            catch (Exception ex)
            {
                LogError("Unable to get document count ", ex);
            }
            return result;
        }
        /// <summary>
        /// Converts every DSTU2 document of type T in repeated batches and sends an updated
        /// percentage after each batch. The loop ends only when the repository returns a null or
        /// empty batch.
        /// </summary>
        public async Task MigrateToFhirR4<T>(IdmUser user, ServiceOptions serviceOptions, string authKey) where T : DocBaseModel, new()
        {
            int docsProcessed = LocalPreferences.Get("FhirR4DocProcessed" + user.Id, 0);
            int totalCount = LocalPreferences.Get("FhirR4TotalCount" + user.Id, 0);
            // Per-type flag key, for example "A1cEventFHIR4" followed by the user's Id.
            bool isFhirMigrationComplete = LocalPreferences.Get(typeof(T).Name + "FHIR4" + user.Id, false);
            await GetDocumentCountForType<T>(subjetcId: user.SubjectId, serviceOptions, authKey);
            if (!isFhirMigrationComplete)
            {
                while (true)
                {
                    // Asks for a batch of DSTU2 documents of this type, passing 10.
                    var allDocs = Repo.GetAllDSTU2FhirDocumentsOfType<T>(10);
                    if (allDocs == null || allDocs.Count == 0)
                    {
                        break;
                    }
                    // Saves the batch back to the repository.
                    Repo.SaveBatch(allDocs, true, true);
                    docsProcessed += allDocs.Count;
                    // The running count is stored after each batch, so progress keeps counting
                    // across types and across runs.
                    LocalPreferences.Set("FhirR4DocProcessed" + user.Id, docsProcessed);
                    // For example, 25 processed out of 200 gives 12.5. When the total is 0,
                    // progress stays at 0 instead of dividing by zero.
                    migrationStatusInPercentage = totalCount != 0 ? ((double)docsProcessed / (double)totalCount) * 100 : 0;
                    // A count above the total, such as 210 of 200 (105%), is shown as 99.
                    migrationStatusInPercentage = migrationStatusInPercentage > 100 ? 99 : migrationStatusInPercentage;
                    MessageQueue?.Send(new MigrationMessage()
                    {
                        Status = MigrationStatusType.OnGoing,
                        MigrationStatusInPercentage = migrationStatusInPercentage,
                        IsFhiMigrationInProgess = true
                    });
                }
                // Set only after the loop ends without an exception, which marks this type as done
                // for this user.
                LocalPreferences.Set(typeof(T).Name + "FHIR4" + user.Id, true);
            }
        }
    }
}
