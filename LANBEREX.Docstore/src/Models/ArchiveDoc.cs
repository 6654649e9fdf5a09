/*
 * Stores an archived string payload as a document of type "archivedoc", linked to a source
 * document and two related ids, with a flag for its archived state.
 */
namespace LANBEREX.Docstore.Models
{
    using Newtonsoft;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Serialization;

    public class ArchiveDoc : DocBaseModel
    {
        public const string IdPrefix = "arc";
        public const string _DocType = "archivedoc";
        public ArchiveDoc()
        {
        }

        [JsonProperty("payload")]
        public string Payload { get; set; }

        [JsonProperty("relatedIdA")]
        public string RelatedIdA { get; set; }

        [JsonProperty("relatedIDB")]
        public string RelatedIDB { get; set; }

        [JsonProperty("sourceDocId")]
        public string SourceDocId { get; set; }

        [JsonProperty("archived")]
        public bool Archived { get; set; }

        public ArchiveDoc(string newDocId, string payload)
        {
            this.Id = newDocId;
            this.DocType = _DocType;
            this.Payload = payload;
        }

        /// <summary>
        /// Copies this instance's payload, source id and both related ids onto exist, leaving
        /// exist's Id, DocType and Archived flag as they were.
        /// </summary>
        public void UpdateExisting(ArchiveDoc exist)
        {
            exist.SourceDocId = this.SourceDocId;
            exist.Payload = this.Payload;
            exist.RelatedIDB = this.RelatedIDB;
            exist.RelatedIdA = this.RelatedIdA;
        }
    }
}
