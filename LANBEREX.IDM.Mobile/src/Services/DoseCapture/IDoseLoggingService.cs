/*
 * Declares dose capture: reading the prescription and the medication list, and saving injections
 * with start and end timestamps, a site, and an optional id and device. It also covers editing and
 * deleting dose events, and reading dose history and insulin summaries over a time range.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.DoseCapture
{
    public interface IDoseLoggingService
    {
        Task<IdmMedicationOrder> GetPrescription();

        /// <summary>
        /// Same parameters as SaveInjection, except that it takes no UnitOfMeasure argument.
        /// </summary>
        Task<DoseEvent> SaveInjectionMilliLiters(
            IdmMedication medication,
            double doseAmount,
            DateTimeOffset? timestampStart,
            DateTimeOffset? timestampEnd,
            InjectionSite.InjectionSites site,
            string injectionId = null,
            FhirEventDevice device = null);

        Task<DoseEvent> SaveInjection(
            IdmMedication medication,
            double doseAmount,
            UnitOfMeasure unitOfMeasure,
            DateTimeOffset? timestampStart,
            DateTimeOffset? timestampEnd,
            InjectionSite.InjectionSites site,
            string injectionId = null,
            FhirEventDevice device = null);

        Task<bool> DeleteInjection(DoseEvent doseEvent);

        /// <summary>
        /// This overload limits the history to one medication document id, while the next one takes
        /// only the range.
        /// </summary>
        Task<List<IDoseEvent>> GetDoseHistory(string medicationDocId, DateTimeOffset start, DateTimeOffset end);

        Task<List<IDoseEvent>> GetDoseHistory(DateTimeOffset start, DateTimeOffset end);

        Task<DoseEvent> UpdateDoseEvent(DoseEvent dose);

        Task<List<IdmMedication>> GetMedicationList();

        /// <summary>
        /// Returns a named tuple that pairs daily insulin summaries with the dose events for the
        /// range from startAll to endAll.
        /// </summary>
        Task<(IList<Model.Engagement.DailyInsulinLoggingSummary> dailyLoggingSummaries, List<IDoseEvent> doseHistory)> GetInsulinHistory(
            DateTimeOffset startAll, DateTimeOffset endAll);

        Task<IDoseEvent> GetLatestDose();
    }
}
