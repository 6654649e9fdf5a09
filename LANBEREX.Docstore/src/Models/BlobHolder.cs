using Hl7.Fhir.Model;
using LANBEREX.Docstore.Fhir;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// A user's file kept as a FHIR DocumentReference: the attachment holds the file name (Title),
    /// MIME type, language, size, SHA-1 hash and, once saved, the data itself.
    /// </summary>
    public class BlobHolder : FhirDocument<DocumentReference>
    {
        public const string IdPrefix = "blob";

        public BlobHolder() { }

        public BlobHolder(IdmUser user, string filename, string contentType, string language, int? dataSize = null, byte[] hash = null)
            : base(new DocumentReference
            {
                Id = IdPrefix + IdSeparator + user.Id + IdSeparator + Guid.NewGuid().ToString("N"),
                Status = DocumentReferenceStatus.Current,
                Subject = user.GetFhirResourceReference(),
                Content = new List<DocumentReference.ContentComponent>
                {
                    new DocumentReference.ContentComponent
                    {
                        Attachment = new Attachment { Title = filename, ContentType = contentType, Language = language, SizeUnsignedInt = dataSize, Hash = hash }
                    }
                }
            })
        {
        }

        [JsonIgnore]
        public Attachment AttachmentMetaData => FhirResource.Content[0].Attachment;

        [JsonIgnore]
        public string Base64EncodedData => AttachmentMetaData.Data == null ? null : Convert.ToBase64String(AttachmentMetaData.Data);

        /// <summary>
        /// Puts the file's bytes, size and hash into the attachment and saves the document.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SaveDocstoreAttachment(Stream data, IDocumentStore store)
        {
            using (var buffer = new MemoryStream())
            {
                data.CopyTo(buffer);
                var bytes = buffer.ToArray();
                AttachmentMetaData.Data = bytes;
                AttachmentMetaData.SizeUnsignedInt = bytes.Length;
                AttachmentMetaData.Hash = SHA1.HashData(bytes);
            }
            return await store.SaveAsync(this);
        }
    }
}
