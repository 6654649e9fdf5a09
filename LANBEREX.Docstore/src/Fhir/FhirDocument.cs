/*
 * Stores a FHIR resource inside a document model so that it serializes under "fhirobject", next to
 * the "fhirType", "contentType" and "fhirVersion" fields. Assigning Wrapper keeps the document's
 * Id, FhirType and ContentType in step with the wrapped resource, and the Resource constructor
 * goes through that setter so the same rules apply. Modify runs the base modification and then
 * touches the wrapped resource with a version bump.
 */
using System;
using LANBEREX.Docstore.Logging;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Fhir
{
    /// <summary>
    /// Added direct reference to the Fhir Resources
    /// </summary>
    public class FhirDocument : DocBaseModel
    {
        /// <summary>
        /// Only UriIdmDocType is exposed; the base URI stays private.
        /// </summary>
        private const string UriBase = "http://www.docs.example/fhir";
        public const string UriIdmDocType = UriBase + "#IdmDocType";

        [JsonProperty(PropertyName = "fhirType")]
        public string FhirType { get; set; }

        [JsonProperty(PropertyName = "contentType")]
        public string ContentType { get; set; }

        protected FhirEmbedOnlyWrapper<Resource> _wrapper;
        /// <summary>
        /// Matches the JsonProperty name on FhirType, so code outside this class can refer to the
        /// stored field by this constant.
        /// </summary>
        public const string FhirTypeJsonPropertyName = "fhirType";

        /// <summary>
        /// Gets the document content
        /// </summary>
        [JsonProperty(PropertyName = "fhirobject")]
        public FhirEmbedOnlyWrapper<Resource> Wrapper
        {
            get { return _wrapper; }
            set
            {
                // The field is set before the checks below, so a null wrapper is still stored and
                // then clears Id.
                _wrapper = value;

                // A wrapper that holds no resource counts the same as a null wrapper and takes the
                // else branch.
                if (_wrapper != null && _wrapper.GetWrapped() != null)
                {
                    Id = _wrapper.GetWrapped().Id;

                    // A resource without Meta is touched with upVersion false, so it gets metadata
                    // without a version bump.
                    if (_wrapper.GetWrapped().Meta == null)
                        _wrapper.GetWrapped().Touch(false);

                    var resource = _wrapper.GetWrapped();
                    if (resource != null)
                    {
                        FhirType = resource.GetFhirType();
                        // FhirType and ContentType change only here; the else branch leaves their
                        // previous values in place.
                        ContentType = "fhir";
                    }
                }
                else
                {
                    // Only Id is reset when there is no resource.
                    Id = null;
                }
            }
        }

        /// <summary>
        /// Defaults to "R4", the enum member's name.
        /// </summary>
        [JsonProperty(PropertyName = "fhirVersion")]
        public string FhirVersion { get; set; } = FhirVersionType.R4.ToString();

        public enum FhirVersionType
        {
            DSTU2,
            R4
        }

        /// <summary>
        /// Matches the JsonProperty name on Wrapper.
        /// </summary>
        public const string FhirObjectJsonPropertyName = "fhirobject";

        public FhirDocument()
        {
            // The default wrapper is assigned to the field directly, so the setter's Id and type
            // logic does not run.
            _wrapper = new FhirEmbedOnlyWrapper<Resource>();
        }

        public override void Modify(string modifier)
        {
            base.Modify(modifier);

            // The base modification runs first, then the resource is touched with upVersion: true.
            _wrapper.WrappedResource.Touch(upVersion: true);
        }

        /// <summary>
        /// Document content as Resource: <see cref="Hl7.Fhir.Model.Resource"/>
        /// </summary>
        /// <param name="resource"></param>
        public FhirDocument(Resource resource)
            : this()
        {
            // Passing null throws ArgumentNullException.
            if (resource == null)
            {
                throw new ArgumentNullException(nameof(resource));
            }

            // Goes through the Wrapper setter so that Id, Meta, FhirType and ContentType are
            // filled from the resource.
            Wrapper = new FhirEmbedOnlyWrapper<Resource>(resource);
        }

        public ResourceReference GetFhirResourceReference(string displayName = null)
        {
            return _wrapper.WrappedResource.GetResourceReference(displayName);
        }
    }
}
