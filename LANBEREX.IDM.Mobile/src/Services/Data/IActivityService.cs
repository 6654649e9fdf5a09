/*
 * Declares the asynchronous contract for recording, deleting and reading step counts. Logged steps
 * carry a FhirEventDevice source and an isManual flag that defaults to false.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Engagement;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    public interface IActivityService
    {
        Task LogSteps(List<HealthPlatformDataModel> readings, FhirEventDevice source, bool isManual = false);
        /// <summary>
        /// Unlike the overload above, this one returns a bool and takes an explicit date.
        /// </summary>
        Task<bool> LogSteps(List<FhirEventObservation.EventTimeseriesLogEntry<int>> logEntries, DateTimeOffset date, FhirEventDevice source, bool isManual = false);
        Task<bool> DeleteSteps(string stepDocId);
        Task<IEnumerable<StepCountEntry>> GetStepsCountEntries(DateTimeOffset startTime, DateTimeOffset endTime);
        Task<StepCountEvent> GetLatestStepCountEvent();
    }
}
