/*
 * Wraps a FHIR Observation for one user's event. InitObservation builds a preliminary observation
 * with the user as both subject and performer and an unknown data-absent reason. The base
 * FhirEvent's SetSourceDeviceInfo calls the SetSourceDevice override here, and the TimeStamp
 * setter keeps Issued and Effective in step. The path properties give the JSON locations of the
 * timestamp, device reference and status inside the serialized "fhirobject", matching where the
 * getters and setters read and write.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;
using Newtonsoft.Json;
using Hl7.Fhir.Model;
using Organization = Hl7.Fhir.Model.Organization;
using Observation = Hl7.Fhir.Model.Observation;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// A base FHIR resource wrapper for an observation.
    /// </summary>
    public class FhirEventObservation : FhirEvent<Observation>
    {
        /// <summary>
        /// Built on the FhirEvent extension base URI, giving that base plus "#TimeseriesLog".
        /// </summary>
        public const string UriTimeseriesLog = UriExtensionBase + "#TimeseriesLog";

        private const string CategorySystemUri = "http://www.bd.com/fhir/observation-category";
        private const string HashSymbol = "#";

        public FhirEventObservation() : base()
        {
        }

        /// <summary>
        /// Constructs an observation FHIR resource,
        /// </summary>
        /// <param name="user">User.</param>
        /// <param name="observationId">Observation identifier.</param>
        /// <param name="category">Category.</param>
        public FhirEventObservation(IdmUser user, string observationId, string category) : base(user, InitObservation(user, observationId, category))
        {
        }

        /// <summary>
        /// This runs as a constructor argument, before the FhirEvent constructor reads user.Id, so
        /// a null user fails here with ArgumentNullException instead.
        /// </summary>
        protected static Observation InitObservation(IdmUser user, string observationId, string category)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));

            var observation = new Observation()
            {
                Id = observationId,
                LanguageElement = FhirHelper.Language.Codes.EnglishUSA,
                Category = new List<CodeableConcept>
                {
                    new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                // The Display text splits camel case with a space and appends
                                // "Observation", so category "ExerciseEvent" gives "Exercise Event
                                // Observation"; a null category makes Regex.Replace throw.
                                System = CategorySystemUri,
                                Code = category,
                                Display = System.Text.RegularExpressions.Regex.Replace(category, "([a-z])([A-Z])", "$1 $2") + " " + nameof(Observation)
                            }
                        }
                    }
                },

                Status = ObservationStatus.Preliminary,
                Subject = user.FhirResource.GetResourceReference(user.GetFormalHumanNameDisplayText()),
                DataAbsentReason = FhirHelperObservation.Quantity.DataAbsentReasonCodeableConcept(FhirHelperObservation.DataAbsentReason.Unknown)
            };

            // A new reference copies the subject's reference and display, so the performer is the
            // same user without sharing the subject's object.
            observation.Performer = new List<ResourceReference>
            {
                new ResourceReference()
                {
                    Reference = observation.Subject.Reference,
                    Display = observation.Subject.Display
                }
            };

            return observation;
        }

        protected override void SetSourceDevice(Device dev)
        {
            // A null device clears the reference; SetSourceDeviceInfo passes null here when no
            // device is given.
            if (dev == null)
            {
                this.FhirResource.Device = null;
                return;
            }

            this.FhirResource.Device = dev.GetResourceReference(dev.Id);
        }

        /// <summary>
        /// Null when no device reference is set; otherwise the id is derived from that reference.
        /// </summary>
        [JsonIgnore]
        public override string SourceDeviceDocId => this.FhirResource.Device?.GetCouchbaseId();

        #region Serialization Helpers
        [JsonProperty("sourcedevicerefpath")]
        public override string SourceDeviceReferencePath
        {
            // This path points to where SetSourceDevice stores the reference; the setter forwards
            // to a base setter that does nothing, so deserializing never changes the path.
            get => "fhirobject.device.reference";
            set => base.SourceDeviceReferencePath = value;
        }

        [JsonProperty("timestamppath")]
        public override string TimeStampPath
        {
            // Matches the Issued field that the TimeStamp getter reads.
            get => "fhirobject.issued";
            set => base.TimeStampPath = value;
        }

        [JsonIgnore]
        public override string StatusPath => "fhirobject.status";
        #endregion

        #region Helpers

        /// <summary>
        /// The timestamp on the observation to indicate when the reading was taken by the device
        /// </summary>
        [JsonIgnore]
        public override DateTimeOffset? TimeStamp
        {
            get => this.FhirResource?.Issued;
            set
            {
                // Both Issued and Effective get the same trimmed value, and null clears both.
                DateTimeOffset? nullable = default(DateTimeOffset?);
                if (value.HasValue)
                {
                    // Trimming keeps the stored instant consistent with the tick-based ids built
                    // from TrimNanoseconds elsewhere.
                    nullable = DsUtilities.TrimNanoseconds(value.Value);
                }

                this.FhirResource.Issued = nullable;
                this.FhirResource.Effective = (nullable != null) ? (new FhirDateTime(nullable.Value)) : null;
            }
        }

        /// <summary>
        /// Clears the FhirResource.Value with a reason.
        /// </summary>
        /// <param name="reason">Reason.</param>
        public void ClearValue(FhirHelperObservation.DataAbsentReason reason)
        {
            this.FhirResource.Value = null;
            this.FhirResource.DataAbsentReason = FhirHelperObservation.Quantity.DataAbsentReasonCodeableConcept(reason);
        }

        /// <summary>
        /// Clears the FhirResource.Value and the timestamp with a reason.
        /// </summary>
        /// <param name="reason">Reason.</param>
        public void ClearValueAndTimestamp(FhirHelperObservation.DataAbsentReason reason)
        {
            // Runs ClearValue first, then the TimeStamp setter, which also nulls Effective.
            this.ClearValue(reason);
            this.TimeStamp = null;
        }

        /// <summary>
        /// Returns if the observation is active.
        /// </summary>
        [JsonIgnore]
        public bool IsStatusActive
        {
            get
            {
                ObservationStatus? status = this.FhirResource.Status;
                // A null status, and any status not listed in the switch, falls through to true.
                if (status != null)
                {
                    switch (status)
                    {
                        case ObservationStatus.Registered:
                        case ObservationStatus.Preliminary:
                        case ObservationStatus.Final:
                        case ObservationStatus.Amended:
                        case ObservationStatus.Corrected:
                        case ObservationStatus.Unknown:
                            break;
                        // Only Cancelled and EnteredInError make the observation inactive.
                        case ObservationStatus.Cancelled:
                        case ObservationStatus.EnteredInError:
                            return false;
                    }
                }

                return true;
            }
        }
        #endregion

        /// <summary>
        /// One span of a time series, from TimeStart to TimeEnd, with a value of any type,
        /// serialized under the camel-case names shown.
        /// </summary>
        public class EventTimeseriesLogEntry<T>
        {
            [JsonProperty("timeStart")]
            public DateTimeOffset TimeStart { get; set; }
            [JsonProperty("timeEnd")]
            public DateTimeOffset TimeEnd { get; set; }
            [JsonProperty("value")]
            public T Value { get; set; }
        }
    }
}
