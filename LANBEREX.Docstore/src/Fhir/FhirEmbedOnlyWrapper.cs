using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Fhir
{
    /// <summary>
    /// Thie FhirEmbedOnlyWrapper allows serializing a Resource Type 'T' directly as an embedded object in a json string
    /// </summary>
    [JsonConverter(typeof(FhirJsonConverter))]
    public class FhirEmbedOnlyWrapper<T> : FhirWrapper<T>, IFhirEmbeddedWrapper where T : Resource
    {
        /// <summary>
        /// Client constructor - does nothing
        /// </summary>
        public FhirEmbedOnlyWrapper()
        {
        }

        /// <summary>
        /// Constructor to create and set the wrapped object.
        /// </summary>
        /// <param name="fhir"></param>
        public FhirEmbedOnlyWrapper(T fhir) : base(fhir)
        {
        }

        /// <summary>
        /// Returns the stored resource typed as the base Resource.
        /// </summary>
        public override Resource GetWrapped()
        {
            return WrappedResource;
        }

        public override void SetWrapped(Resource r)
        {
            // Cast throws InvalidCastException if the resource is not a T.
            WrappedResource = (T)r;
        }
    }
}
