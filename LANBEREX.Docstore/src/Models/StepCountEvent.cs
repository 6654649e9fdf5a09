using System;
using System.Collections.Generic;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Represents a step count event that is tied to an IdmUser instance.
    /// </summary>
    /// forms the base class for a step count event.
    public class StepCountEvent: FhirEventObservation
    {
        public const string IdPrefix = "stp";

        /// <summary>
        /// The check requires the prefix followed by two dots, matching ids of the form
        /// "stp..{guid}" when the separator is two dots.
        /// </summary>
        public static new bool IsStepCountId(string id) => (id != null) && id.StartsWith("stp..",StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// This uses the current culture; the format string has no culture-specific parts beyond
        /// the digits.
        /// </summary>
        private static string DateString(DateTimeOffset date) => date.ToString("yyyy-MM-dd");
 
        /// <summary>
        /// parameterless constructor for the sake of serializing
        /// </summary>
        public StepCountEvent()
        {
        }
        
        public StepCountEvent(IdmUser user, DateTimeOffset timestamp, FhirEventDevice sourceDevice):this(user, timestamp)
        {
            // A null source device leaves the source unset instead of failing.
            SetSourceDevice(sourceDevice?.FhirResource);
        }

        /// <summary>
        /// Constructor for a StepCountEvent
        /// </summary>
        /// <param name="user">The <see cref="IdmUser"/> to associate the step count event with.</param>
        /// <param name="date">The timestamp of the step event.</param>
        public StepCountEvent(IdmUser user, DateTimeOffset date)
            : this(user, $"{IdPrefix}{IdSeparator}{Guid.NewGuid()}")
        {
            // Sub-second precision is dropped so the stored timestamp matches what reads back from
            // the document.
            this.TimeStamp = date.TrimNanoseconds();
            FhirResource.Code = FhirHelperObservation.Codes.Steps;
            FhirResource.ReferenceRange = new List<Observation.ReferenceRangeComponent>()
            {
                new Observation.ReferenceRangeComponent()
                {
                    // Only a lower bound of zero is set; there is no upper limit on the daily
                    // count.
                    Low = FhirHelperObservation.Quantity.Steps.CountQuantity(0),
                    Text = "Total number of estimated steps for the day"
                }
            };
        }

        /// <summary>
        /// protected constructor for handling child classes of the appropriate type
        /// </summary>
        /// <param name="user">The <see cref="IdmUser"/> to associate the step count event with.</param>
        /// <param name="observationId">The id of this event.</param>
        protected StepCountEvent(IdmUser user, string observationId)
            : base(user, observationId, nameof(StepCountEvent))
        {
            // The code is set here as well so that subclasses built through this constructor also
            // carry the steps code.
            FhirResource.Code = FhirHelperObservation.Codes.Steps;
        }

        public void SetValue(int value, DateTimeOffset timeStamp)
        {
            if(FhirResource == null)
            {
                throw new InvalidOperationException("Cannot SetValue on null FhirResource");
            }
            // A value may be set only after the event is tied to a subject.
            if((FhirResource.Subject == null) || (FhirResource.Subject.Reference == null))
            {
                throw new InvalidOperationException("Cannot set value when FhirResource does not have a valid Subject Reference");
            }
            // The absent-reason is cleared because a value and a data-absent reason should not
            // both be present.
            FhirResource.DataAbsentReason = null;
            this.FhirResource.Value = FhirHelperObservation.Quantity.Steps.CountQuantity(value);
            // This timestamp is stored as given, unlike the constructor, which trims it.
            TimeStamp = timeStamp;
        }

        public void SetValue(int value, DateTimeOffset timeStamp, IEnumerable<EventTimeseriesLogEntry<int>> activityBreakDown)
        {
            if (FhirResource == null)
            {
                throw new InvalidOperationException("Cannot SetValue on null FhirResource");
            }
            if ((FhirResource.Subject == null) || (FhirResource.Subject.Reference == null))
            {
                throw new InvalidOperationException("Cannot set value when FhirResource does not have a valid Subject Reference");
            }
            FhirResource.DataAbsentReason = null;
            this.FhirResource.Value = FhirHelperObservation.Quantity.Steps.CountQuantity(value);
            this.TimeStamp = timeStamp;
            // Assigning null writes a null extension value; the breakdown is replaced as a whole,
            // not merged.
            this.LogEntries = activityBreakDown;
        }

        /// <summary>
        /// gets the value of the step count event
        /// </summary>
        /// <returns>value of the step count event</returns>
        public decimal? GetValue() 
        {
            if((FhirResource == null) || (FhirResource.Value == null))
            {
                return null;
            }
            // The cast assumes the value was stored as a Quantity, which both SetValue overloads
            // guarantee.
            return ((Quantity)FhirResource.Value).Value;
        }

        /// <summary>
        /// Returns the value of the event as an int
        /// </summary>
        /// <returns>Value as int or null if not set.</returns>
        public int? GetValueAsInt()
        {
            var value = GetValue();
            if (value.HasValue)
            {
                // The cast truncates any fraction toward zero.
                return (int)value.Value;
            }
            return null;
        }
        /// <summary>
        /// Sets step count event status to cancelled. Cancelled events will not be returned by the API.
        /// </summary>
        public void CancelObservation()
        {
            // This throws if FhirResource is null.
            FhirResource.Status = ObservationStatus.Cancelled;
        }

        /// <summary>
        /// Gets/sets the time-series log entries associated with this event
        /// </summary>
        [JsonIgnore]
        public IEnumerable<EventTimeseriesLogEntry<int>> LogEntries
        {
            // This returns null when no breakdown has been stored.
            get => FhirResource.GetJsonExtension<List<EventTimeseriesLogEntry<int>>>(UriTimeseriesLog);
            set => FhirResource.SetJsonExtension(UriTimeseriesLog, value);
        }
    }
}
