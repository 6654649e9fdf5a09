/*
 * Declares storing and reading blood-glucose log entries, singly or in batches, with each one
 * tagged with a FhirEventDevice source. It also covers deleting an entry by record id and
 * timestamp, and a legacy-record migration path.
 */
using LANBEREX.Docstore.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public interface IBGEventDataService
    {
        Task<bool> LogAsync(BloodGlucoseLogEntry entry, DateTimeOffset dateTime, FhirEventDevice source);
        Task<bool> LogAsync(List<BloodGlucoseLogEntry> entries, DateTimeOffset dateTime, FhirEventDevice source);
        /// <summary>
        /// forceRefresh defaults to false.
        /// </summary>
        Task<BloodGlucoseLogEntry> GetLastAsync(bool forceRefresh = false);
        Task<BloodGlucoseLogEntry> GetAsync(DateTimeOffset dateTime); 
        Task<IEnumerable<BloodGlucoseLogEntry>> GetAsync(DateTimeOffset startTime, DateTimeOffset endTime, FhirEventDevice source);
        Task<bool> DeleteAsync(string recordId, DateTimeOffset timestamp);
        Task<int> GetDocumentCountAsync();
        bool DoWeHaveLegacyDocs();
        /// <summary>
        /// Both migration methods report progress through an Action&lt;double&gt; callback, and
        /// BGMigrationProgress is a settable double beside them.
        /// </summary>
        Task ProcessLegacyRecords(Action<double> Progress);
        Task ProcessLegacyRecordsAndFhirDocs(Action<double> Progress);
        bool CanContinueCleanup();
        double BGMigrationProgress { get; set; }
    }
}
