using System;
using static System.Diagnostics.Debug;
using System.Threading.Tasks;
using System.Collections.Generic;
using CommonServiceLocator;
using Newtonsoft.Json;

using LANBEREX.IDM.Mobile.Services.Content;

// Docstore
using LANBEREX.Docstore;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Fhir;

// Mobile Core
using LANBEREX.Common.Mobile.Core;

// IDM
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Model.Engagement;
using System.Linq;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.Docstore.Internal;

namespace LANBEREX.IDM.Mobile.Services.DoseCapture
{
    /// <summary>
    /// Service for logging insulin doses like injections and inhalations. 
    /// </summary>
    public class DoseLoggingService : ServiceBase, IDoseLoggingService
    {
        /// <summary>
        /// Constructor for DoseCapture service. 
        /// </summary>
        public DoseLoggingService()
        {

        }

        /// <summary>
        /// Get the dose history. 
        /// </summary>
        /// <param name="start">The start time</param>
        /// <param name="end">The end time</param>
        /// <returns>async task object</returns>
        public async Task<List<IDoseEvent>> GetDoseHistory(string medicationDocId, DateTimeOffset start, DateTimeOffset end)
        {
            // Filters the full range result by medication id; the inner call never returns null,
            // so the null-conditional only guards against future changes and an empty list comes
            // back when nothing matches.
            return await Task.Run(async () =>
            {
                return (await GetDoseHistory(start, end))?.Where(d => d.MedicationId == medicationDocId ).ToList();

            });
        }

        /// <summary>
        /// Get the dose history all doses within a given date range. 
        /// </summary>
        /// <param name="start">The start time</param>
        /// <param name="end">The end time</param>
        /// <returns>async task object</returns>
        public async Task<List<IDoseEvent>> GetDoseHistory(DateTimeOffset start, DateTimeOffset end)
        {
            // Callers always get a list, empty when the repository returns null or no events.
            List<IDoseEvent> result = new List<IDoseEvent>();   
            List<DoseEvent> doses = await Repo.GetEventsAsync<DoseEvent>(start,end);
            
            List<IDoseEvent> iDoses = doses?.ToList<IDoseEvent>();
            if (iDoses != null)
            { 
                result.AddRange(iDoses);
            }

            return result;
        }

        /// <summary>
        /// Get the most recent prescription. 
        /// </summary>
        /// <returns>async task object</returns>
        public async Task<IdmMedicationOrder> GetPrescription()
        {
            // Documents are fetched off the calling thread; DateWritten nulls sort as MinValue so
            // undated orders come last.
            var mos = await Task.Run(() =>
            {

                // Get all of them, sorted by most recent first...
                return Repo.GetAllDocumentsOfType<IdmMedicationOrder>(int.MaxValue)?.OrderByDescending(mo => mo.DateWritten ?? DateTimeOffset.MinValue);
            });

            // Return the first one... which would be most recent...
            return mos?.FirstOrDefault();
        }

        /// <summary>
        /// Get a collection of all the user's medications.
        /// </summary>
        /// <returns>async task</returns>
        public async Task<List<IdmMedication>> GetMedicationList()
        {
            return await Task.Run(async () =>
            {
                // int.MaxValue asks for every document of this type with no paging.
                return Repo.GetAllDocumentsOfType<IdmMedication>(int.MaxValue);
            });
        }

        /// <summary>
        /// Save an injection record to capture an injection of insulin done by the user.
        /// </summary>
        /// <param name="doseAmount">The volume in the injection.</param>
        /// <param name="timestampStart">Time the injection started.</param>
        /// <param name="timestampEnd">The time the injection ended.</param> <param name="medication">The medication injected.</param>
        /// <param name="unitOfMeasure">The unit of measure for the does - from UnitsOfMeasureDefinitions</param>
        /// <param name="site">Site of injection.</param>
        /// <param name="injectionId">Id of the injection event to associate this with.</param>
        /// <returns>async task</returns>
        public async Task<DoseEvent> SaveInjection(IdmMedication medication, double doseAmount, UnitOfMeasure unitOfMeasure, DateTimeOffset? timestampStart, DateTimeOffset? timestampEnd, InjectionSite.InjectionSites site, string injectionId = null, FhirEventDevice device = null)
        {
            // Stays null if saving throws, so callers must handle a null result rather than an
            // exception.
            DoseEvent dose = null;

            // We need to make sure at least one of these are present so we can generate the ID without issues...
            if (!timestampStart.HasValue && !timestampEnd.HasValue)
            {
                // Thrown before the lock is taken, so no release is needed for this path.
                throw new ArgumentException("A start or end time stamp must be provided");
            }

            // Every path through Lock must reach ReleaseLock in the finally block; the lock
            // serialises saves, deletes and updates.
            try
            {
                // Wait for the lock to be available...
                await Lock();

                // Remove any nano-seconds in the timestamps...
                DateTimeOffset? trimmedTimestamp = timestampStart?.TrimNanoseconds();
                // The start timestamp wins for the id; the end is used only when start is missing,
                // which the check above guarantees is safe to dereference.
                DateTimeOffset? trimmedTimestampEnd = timestampEnd?.TrimNanoseconds();

                // Get the current user...
                IdmUser user = await UserProfileService.GetUserDoc();

                // Generate the ID
                long utcTicks = (trimmedTimestamp ?? trimmedTimestampEnd.Value).UtcTicks;
                // A random offset of 0 to 999999 ticks (under 0.1 second) is added so two doses
                // logged at the same instant get different ids, e.g. 638000000000000000 + 42 gives
                // "638000000000000042".
                Random random = new Random();
                var uuid = (utcTicks + random.Next(0, 1000000)).ToString();

                // If an event with this id already exists it is reused and overwritten rather than
                // duplicated.
                var doseEventId = DoseEvent.CreateId(user, uuid);
                dose = await Repo.GetAsync<DoseEvent>(doseEventId);
                if (dose == null)
                {
                    dose = new DoseEvent(user, uuid);
                }

                // Save the subcu injection in the doc...
                dose.SetSubcuInjection(injectionId, doseAmount, trimmedTimestamp, trimmedTimestampEnd, medication, unitOfMeasure, new InjectionSite(site));
                
                // Device info is optional; without it the dose carries no source device.
                if(device != null)
                {
                    dose.SetSourceDeviceInfo(device, false);
                }
                await Repo.SaveAsync(dose);
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so the caller sees a null result instead of
                // the exception.
                string msg = "Unable to save dose";
                // Exception.Data.Add throws if the key already exists, so an exception already
                // carrying these keys would escape the catch.
                e.Data.Add("timestamp", timestampStart.ToString());
                e.Data.Add("doseAmount", doseAmount);
                e.Data.Add("medication", medication?.Id ?? "null");
                e.Data.Add("injectionId", injectionId);
                e.Data.Add("device", device?.Id ?? "null");
                LogError(msg, e);

            }
            finally
            {
                ReleaseLock();
            }

            return dose;
        }
                

        /// <summary>
        /// Save an injection record to capture an injection of insulin done by the user.
        /// </summary>
        /// <param name="doseAmount">The volume in the injection.</param>
        /// <param name="timestampStart">Time the injection started.</param>
        /// <param name="timestampEnd">The time the injection ended.</param> <param name="medication">The medication injected.</param>
        /// <param name="site">Site of injection.</param>
        /// <param name="injectionId">Id of the injection event to associate this with.</param>
        /// <returns>async task</returns>
        public async Task<DoseEvent> SaveInjectionMilliLiters(IdmMedication medication, double doseAmount, DateTimeOffset? timestampStart, DateTimeOffset? timestampEnd, InjectionSite.InjectionSites site, string injectionId = null, FhirEventDevice device = null)
        {
            // Convenience overload that fixes the unit to millilitres.
            return await SaveInjection(medication, doseAmount, UnitOfMeasure.MilliLiters, timestampStart, timestampEnd, site, injectionId, device);
        }
        /// <summary>
        /// Delete an injection from the local database and sync forward to the server.
        /// </summary>
        /// <param name="doseEvent">The saved dose event that should be deleted.</param>
        /// <returns>async task</returns>
        public async Task<bool> DeleteInjection(DoseEvent doseEvent)
        {

            // Returns true only when the document was found and the repository reports a
            // successful delete; a missing document yields false.
            try
            {
                // Wait for the lock to be available...
                await Lock();

                // Get the doc so we always have the latest version...
                var eventDoc = await Repo.GetAsync<DoseEvent>(doseEvent.Id);
                // A null here means the event was already deleted or never saved.
                if (eventDoc != null)
                {
                    var user = await UserProfileService.GetUserDoc();
                    return await Repo.DeleteAsync(eventDoc, user.Id);
                }
            }
            catch (Exception e)
            {
                string msg = "Unable to delete dose";
                // The argument is dereferenced here and above, so a null doseEvent only fails
                // inside the try and is logged, returning false.
                e.Data.Add("doseEventId", doseEvent.Id);
                e.Data.Add("doseEventDosageId", doseEvent.DosageId);
                e.Data.Add("doseEventDosage", doseEvent.Dosage);
                LogError(msg, e);

            }
            finally
            {
                ReleaseLock();
            }

            return false;
        }


        /// <summary>
        /// Saves the given event as is, with no id or timestamp changes; errors are logged and the
        /// same object is returned either way.
        /// </summary>
        public async Task<DoseEvent> UpdateDoseEvent(DoseEvent dose)
        {
          
            try
            {
                // Wait for the lock to be available...
                await Lock();    

                await Repo.SaveAsync(dose);
            }
            catch (Exception e)
            {
                string msg = "Unable to update dose";
                LogError(msg, e);
            }   
            finally
            { 
                ReleaseLock(); 
            }

            return dose;
        }


        public async Task<(IList<DailyInsulinLoggingSummary> dailyLoggingSummaries, List<IDoseEvent> doseHistory)> GetInsulinHistory(DateTimeOffset startAll, DateTimeOffset endAll)
        {
            Logging.Info("Refreshing insulin dose log data", memberName: nameof(GetInsulinHistory));

            // One summary per calendar day that has at least one dose, in the order days first
            // appear in the history.
            IList<DailyInsulinLoggingSummary> dailyLoggingSummariesForGivenDate = new List<DailyInsulinLoggingSummary>();

            var doseHistoryEvents = await this.GetDoseHistory(startAll, endAll).ConfigureAwait(false);

            if (doseHistoryEvents == null)
            {
                return (null,null);
            }

            // Distinct is on full timestamps, not days, so several doses on the same day repeat
            // the work below; the duplicate check further down keeps only the first summary.
            var days = doseHistoryEvents.Select(dh => dh.TimeStamp).Distinct();

            foreach (var day in days)
            {

                DateTimeOffset startOfDay;
                DateTimeOffset endOfDay;
                DailyInsulinLoggingSummary summary = null;
                
                if (day != null)
                {
                    startOfDay = day.Value;
                    // Strips the time part while keeping the original offset, e.g. 14:35:20.500
                    // +02:00 becomes 00:00:00 +02:00 on the same local date.
                    startOfDay = startOfDay.AddHours(startOfDay.Hour * (-1));
                    startOfDay = startOfDay.AddMinutes(startOfDay.Minute * (-1));
                    startOfDay = startOfDay.AddSeconds(startOfDay.Second * (-1));
                    startOfDay = startOfDay.AddMilliseconds(startOfDay.Millisecond * (-1));
                    // Ends at 23:59:59 with no milliseconds, so a dose between 23:59:59.001 and
                    // midnight is left out of its day.
                    endOfDay = startOfDay.AddHours(23).AddMinutes(59).AddSeconds(59);

                    // Comparison of DateTimeOffset is by instant, so doses stored with a different
                    // offset may land on a neighbouring local day.
                    var doseEventsForDay = doseHistoryEvents.Where(doseEvent => doseEvent.TimeStamp >= startOfDay && doseEvent.TimeStamp <= endOfDay)?.ToList();
                    if (doseEventsForDay == null)
                    {
                        doseEventsForDay = new List<IDoseEvent>();
                    }


                    summary = new DailyInsulinLoggingSummary();
                    // DateTime drops the offset, so days are keyed by local calendar date of the
                    // first dose seen.
                    summary.DateTime = startOfDay.DateTime;
                    summary.DoseEvents = doseEventsForDay;


                    if (dailyLoggingSummariesForGivenDate.FirstOrDefault(x=>x.DateTime.Equals(summary.DateTime)) == null)
                    {
                        dailyLoggingSummariesForGivenDate.Add(summary);
                    }

                }
                
            }

            return (dailyLoggingSummariesForGivenDate,doseHistoryEvents); 
        }
        public async Task<IDoseEvent> GetLatestDose()
        {
            return await Repo.GetLatestEventAsync<DoseEvent>();
        }
    }
}
