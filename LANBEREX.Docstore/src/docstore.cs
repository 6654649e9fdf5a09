/*
 * Shared contracts and constants for the document store, spread over several namespaces. They
 * cover status and health ratings, content document type and flavor strings, content and workflow
 * interfaces, the IEvent shape, the IDocumentStore persistence API, and an internal Couchbase
 * converter contract. Every generic IDocumentStore method requires a DocBaseModel with a
 * parameterless constructor. The interface offers sync and async forms of save, get and delete,
 * alongside attachment and revision operations.
 */
using LANBEREX.Docstore.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace LANBEREX.Docstore
{
    /// <summary>
    /// Stored as a short; Ok is 0, so an unset status reads as Ok.
    /// </summary>
    public enum StatusRating : short
    {
        Ok = 0,
        Fail
    }

    /// <summary>
    /// Green is 0, so an unset health rating reads as Green.
    /// </summary>
    public enum HealthRating : short
    {
        Green = 0,
        Yellow,
        Red
    }
}

namespace LANBEREX.Docstore.Content
{
    public static class ContentDocTypes
    {
        public const string Article = "ArticleDoc";
        public const string IceContent = "IceContent";
    }

    public interface IHasContentTag
    {
        List<string> Tags { get; }
        bool IsRequiredContent();
    }

    public interface IWorkflowNode
    {
        string ContentId { get; }
        ContentPublishStatus.Status PublishStatus { get; set; }
    }
}

namespace LANBEREX.Docstore.Models
{
    public interface IEvent
    {
        DateTimeOffset? TimeStamp { get; }

        /// <summary>
        /// The JSON name comes from EventQueryConstants, so the same constant can be reused
        /// wherever this key is needed.
        /// </summary>
        [JsonProperty(EventQueryConstants.TimeStampJsonPropertyName)]
        string TimeStampPath { get; }

        string SourceDeviceDocId { get; }

        [JsonProperty(EventQueryConstants.SourceDeviceReferenceJsonPropertyName)]
        string SourceDeviceReferencePath { get; }
    }
}

namespace LANBEREX.Docstore.Content
{
    public static class ContentFlavors
    {
        public const string Ice = "ice";
        public const string Gallery = "gallery";
        public const string GalleryRandom = "galleryRandom";
        public const string Quiz = "quiz";
        public const string TopicPlan = "topicPlan";
        public const string SubOnBoarding = "subonboarding";
        public const string Insight = "insight";
        public const string Goal = "goal";
    }
}

namespace LANBEREX.Docstore
{
    public interface IDocumentStore
    {
        /// <summary>
        /// The new() constraint lets implementations create T without arguments, and DocBaseModel
        /// gives every stored type a common base.
        /// </summary>
        bool Save<T>(T value)
            where T : DocBaseModel, new();

        Task<bool> SaveAsync<T>(T value)
            where T : DocBaseModel, new();

        Task<bool> SaveBatchAsync<T>(List<T> values) where T : DocBaseModel, new();

        bool Save<T>(T value, bool useDefaultMetaData)
            where T : DocBaseModel, new();

        bool SaveBatch<T>(IEnumerable<T> values, bool useDefaultMetadata, bool failOnConflict)
            where T : DocBaseModel, new();

        /// <summary>
        /// Attachments can be written as a byte sequence or as a Stream, and the getters below
        /// offer matching byte and stream forms for reading them back.
        /// </summary>
        bool SaveAttachment<T>(T parent, string attachmentId, string mimeType, IEnumerable<byte> attachment)
            where T : DocBaseModel, new();

        bool SaveAttachment<T>(T parent, string attachmentId, string mimeType, Stream attachment)
            where T : DocBaseModel, new();

        T Get<T>(string id)
            where T : DocBaseModel, new();

        Task<T> GetAsync<T>(string id)
            where T : DocBaseModel, new();

        IEnumerable<byte> GetAttachment(string parentId, string attachmentId);
        Stream GetAttachmentStream(string parentId, string attachmentId);

        // Full Attachment
        DocstoreAttachmentBytes GetFullAttachment(string parentId, string attachmentId);
        DocstoreAttachmentStream GetFullAttachmentStream(string parentId, string attachmentId);

        // Delete
        bool Delete<T>(T document, string deleter) where T : DocBaseModel, new();
        Task<bool> DeleteAsync<T>(T document, string deleter) where T : DocBaseModel, new();
        bool DeleteAttachment(string parentId, string attachmentId);

        Task<List<string>> DeleteAllConflictingRevisionsAsync(string documentId, string deleter);
        List<string> GetRevisionHistory(string documentId);
    }
}

namespace LANBEREX.Docstore.Serialization
{
    /// <summary>
    /// jsonSettings defaults to null on each method, so callers may leave it out.
    /// </summary>
    internal interface ICouchbaseConverter
    {
        object ToCB(object o, JsonSerializerSettings jsonSettings = null);
        bool CanConvert(Type objectType, JsonSerializerSettings jsonSettings = null);
        /// <summary>
        /// Unlike ToCB, FromCB returns no converted object. It takes the target object and the
        /// PropertyInfo of the property concerned, and reports only a bool.
        /// </summary>
        bool FromCB(object targetObject, PropertyInfo propInfo, object value, JsonSerializerSettings jsonSettings = null);
    }
}
