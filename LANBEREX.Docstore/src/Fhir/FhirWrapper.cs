using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Fhir
{
    /// <summary>
    /// The converter attribute sends every subclass through FhirJsonConverter, which writes only
    /// the wrapped resource.
    /// </summary>
    [JsonConverter(typeof(FhirJsonConverter))]
    public abstract class FhirWrapper<T> : IFhirWrapper where T : Resource
    {
        [JsonProperty(PropertyName = "fhirobject")]
        public virtual T WrappedResource { get; set; }
        public FhirWrapper() { }
        public FhirWrapper(T fhir) { this.WrappedResource = fhir; }
        /// <summary>
        /// Subclasses map these methods to WrappedResource, so the converter can reach the resource without
        /// knowing T.
        /// </summary>
        public abstract Resource GetWrapped();
        public abstract void SetWrapped(Resource r);
    }
}
