using Hl7.Fhir.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Docstore.Fhir
{

    /// <summary>
    /// Generic FHIR Document class.
    /// This is an abstract class tied to specific FHIR Resource. Cannot be used directly.
    /// The resource document is saved as is in a raw format.
    /// </summary>
    public class FhirDocument<T> : FhirDocument where T : DomainResource
    {
        /// <summary>
        /// FHIR Resource specific (T) e.g. Patient.
        /// </summary>
        [JsonIgnore]
        public T FhirResource
        {
            // The resource is wrapped as the base Resource type, and setting it runs the Wrapper
            // setter on FhirDocument, which copies Id and FhirType.
            get { return Wrapper?.GetWrapped() as T; }
            set { Wrapper = new FhirEmbedOnlyWrapper<Resource>(value); }
        }

        /// <summary>
        /// The fhir resource.
        /// </summary>
        [JsonIgnore]
        protected JObject FhirResourceJObject
        {
            // Each read serializes and parses again, so changes to the returned JObject do not
            // reach the resource.
            get { return JObject.Parse(JsonConvert.SerializeObject(Wrapper.GetWrapped())); }
        }

        public FhirDocument()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FhirDocument{T}" /> class.
        /// </summary>
        /// <param name="resource">The <see cref="DomainResource" />.</param>
        public FhirDocument(T resource)
            : base(resource)
        {
            // The wrapper setter has already copied this Id, so this keeps the same value.
            Id = resource.Id;
        }
    }
}
