using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LANBEREX.Docstore.Fhir;
using Hl7.Fhir.Model;
using Organization = Hl7.Fhir.Model.Organization;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// A base FHIR resource wrapper for details about some event a user did or was done for/to them.
    /// </summary>
    /// <typeparam name="T">The Fhir resource type.</typeparam>
    public abstract class FhirEvent<T> : FhirDocument<T>, IEvent
        where T : DomainResource, new()
    {
        public const string UriExtensionBase = "http://www.bd.com/fhir/FhirEvent";

        /// <summary>
        /// Gets or sets whether the event was entered manually by the user.
        /// </summary>
        [JsonIgnore]
        public bool WasUserEntered
        {
            // Both accessors dereference FhirResource, so they throw on an instance built with the
            // parameterless constructor before a resource is assigned.
            get => this.FhirResource.GetWasManuallyRecorded();
            set => this.FhirResource.SetWasManuallyRecorded(value);
        }

        /// <summary>
        /// Gets or sets the path for the event timestamp.
        /// For DiaplayForCouchbase compliance, only used for serialization.
        /// </summary>
        [JsonProperty("timestamppath")]
        public virtual string TimeStampPath
        {
            // The setter is an empty no-op so deserialization can write the property without
            // effect; only the overridden getter supplies the path.
            get => throw new NotImplementedException("All FhirEvent must override TimeStampPath getter");
            set { }
        }

        /// <summary>
        /// An empty string means the event type exposes no status path.
        /// </summary>
        [JsonIgnore]
        public virtual string StatusPath => string.Empty;

        /// <summary>
        /// Gets or sets the source device path.
        /// For DiaplayForCouchbase compliance, only used for serialization.
        /// </summary>
        [JsonProperty("sourcedevicerefpath")]
        public virtual string SourceDeviceReferencePath
        {
            get => throw new NotImplementedException("All FhirEvent must override SourceDeviceReferencePath getter");
            set { }
        }

        /// <summary>
        /// Gets or sets the timestamp for the event.
        /// </summary>
        [JsonIgnore]
        public virtual DateTimeOffset? TimeStamp
        {
            get => throw new NotImplementedException("All FhirEvent must override TimeStamp getter");
            set => throw new NotImplementedException("All FhirEvent must override TimeStamp setter");
        }

        /// <summary>
        /// Sets the source device reference and the manually recorded flag.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="manuallyRecorded">Flag to mark as manually recorded.</param>
        public void SetSourceDeviceInfo(FhirEventDevice device, bool manuallyRecorded)
        {
            if (device == null)
            {
                // With no device the source reference is cleared and the event is always marked
                // manually recorded, whatever manuallyRecorded says.
                this.SetSourceDevice(null);

                // Clear the reference and set this flag to "True"
                this.FhirResource.SetWasManuallyRecorded(true);
                return;
            }

            // Set reference to the device
            this.SetSourceDevice(device.FhirResource);

            // Set the flag
            this.FhirResource.SetWasManuallyRecorded(manuallyRecorded);
        }

        /// <summary>
        /// Sets the reference to the source device.
        /// </summary>
        /// <param name="dev">The device.</param>
        protected virtual void SetSourceDevice(Device dev)
        {
            // Subclasses must override this, otherwise SetSourceDeviceInfo throws for every
            // device, including null.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the source device Couchbase id.
        /// </summary>
        [JsonIgnore]
        public virtual string SourceDeviceDocId => throw new NotImplementedException();

        protected FhirEvent()
        {
        }

        protected FhirEvent(IdmUser user, T resource) : base(resource)
        {
            // Throws NullReferenceException on a null user.
            this.SubjectId = user.Id;
        }

        public void RemoveRelatedEvent(string relatedEventId)
        {
            if (relatedEventId == null)
            {
                // A null id is ignored so callers need not check first.
                return;
            }

            this.FhirResource.RemoveFromListExtension<ResourceReference>(UriRelatedEvents, relatedEventId);
        }

        public const string UriRelatedEvents = UriExtensionBase + "#RelatedEvents";
    }
}
