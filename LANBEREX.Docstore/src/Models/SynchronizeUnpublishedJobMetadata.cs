/*
 * Records when a synchronize-unpublished job last ran. Every instance gets the same fixed id,
 * built from a private prefix and a constant name, so all instances address one document id.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Holds Synchronization Metadata
    /// </summary>
    public class SynchronizeUnpublishedJobMetadata : DocBaseModel
    {
        private static readonly string IdPrefix = "csu";

        public SynchronizeUnpublishedJobMetadata()
        {
            this.Id = CreateId();
        }

        public static string CreateId()
        {
            return IdPrefix + "..SynchronizeUnpublishedJobMetadata";
        }

        [JsonProperty(PropertyName = "lastRun")]
        public string LastRun { get; set; }
    }
}
