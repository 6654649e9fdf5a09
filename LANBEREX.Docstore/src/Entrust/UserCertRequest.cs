/*
 * Request body for certificate enrollment, holding a CA id, a profile id, a CSR, a required format
 * of PEM and an array of subject type/value pairs. All values come through the single constructor.
 * Csr and the subject variables are private, but Json.NET still writes them because they carry
 * JsonProperty.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Entrust
{

    public class UserCertRequest
    {
        [JsonProperty("caId")]
        public string CaId { get; set; }

        [JsonProperty("profileId")]
        public string ProfileId { get; set; }

        [JsonProperty("csr")]
        private string Csr { get; set; }

        /// <summary>
        /// Public field that defaults to PEM on every new instance; callers may replace it after
        /// construction.
        /// </summary>
        [JsonProperty("requiredFormat")]
        public RequiredFormat RequiredFormat = new RequiredFormat() { Format = "PEM" };

        [JsonProperty("subjectVariables")]
        private SubjectVariables[] _subjectVariables;

        // Parameterized constructor
        public UserCertRequest(string caId, string profileId, string csr, SubjectVariables[] subjectVariables)
        {
            this.CaId = caId;
            this.ProfileId = profileId;
            this.Csr = csr;
            this._subjectVariables = subjectVariables;
        }
    }

    public class RequiredFormat
    {
        [JsonProperty("format")]
        public string Format { get; set; }
    }

    /// <summary>
    /// One entry of the "subjectVariables" array, written as a type and value pair.
    /// </summary>
    public class SubjectVariables
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
