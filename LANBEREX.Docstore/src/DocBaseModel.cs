/*
 * Base document model that maps shared metadata fields to JSON through Newtonsoft attributes and
 * hands dictionary conversion to CouchbaseSerializer. Id, Rev and Deleted each wrap a private
 * property whose JSON name starts with an underscore. Their ShouldSerialize methods return false,
 * so output carries only the public names (id, rev, deleted), while reading accepts both forms.
 * The constructor stamps DocType from the runtime class name, and the JSON text from ToJSON drives
 * both ToString and Equals.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Models;
using LANBEREX.Docstore.Serialization;
using Newtonsoft.Json;

namespace LANBEREX.Docstore
{
	public class DocBaseModel
	{
		[JsonIgnore]
		public const string IdSeparator = "..";

		public const string IdJsonPropertyName = "_id";

		public const string DocTypeJsonPropertyName = "docType";

		public const string DeleterJsonPropertyName = "deleter";

		public const string SequenceIdJsonPropertyName = "sequenceId";

		public const string DeletedJsonPropertyName = "_deleted";

		/// <summary>
		/// Backing store for Id; because it carries JsonProperty, Json.NET fills this private
		/// property from an incoming "_id" value.
		/// </summary>
		[JsonProperty(PropertyName = "_id")]
		private string IdJsonProperty { get; set; }

		[JsonProperty(PropertyName = "id")]
		public string Id { get { return IdJsonProperty; } set { IdJsonProperty = value; } }
		/// <summary>
		/// Json.NET calls this by naming convention; returning false keeps "_id" out of the output,
		/// so the id is written once, as "id".
		/// </summary>
		public bool ShouldSerializeIdJsonProperty() { return false; }

		[JsonProperty(PropertyName = DocTypeJsonPropertyName)]
		public string DocType { get; set; }

		[JsonProperty(PropertyName = "modelVersion")]
		public string ModelVersion { get; set; }

		[JsonProperty(PropertyName = "creator")]
		public string Creator { get; set; }

		[JsonProperty(PropertyName = "createdOn")]
		public DateTimeOffset? CreatedOn { get; set; }

		[JsonProperty(PropertyName = "subjectId")]
		public string SubjectId { get; set; }

		[JsonProperty(PropertyName = "modifier")]
		public string Modifier { get; set; }

		[JsonProperty(PropertyName = "modifiedOn")]
		public DateTimeOffset? ModifiedOn { get; set; }

		[JsonProperty(PropertyName = DeleterJsonPropertyName)]
		public string Deleter { get; protected set; }

		[JsonProperty(PropertyName = "writers")]
		public List<string> Writers { get; set; }

		[JsonProperty(PropertyName = "channels")]
		public virtual List<string> Channels { get; set; }

		[JsonProperty(PropertyName = "_rev")]
		private string RevJsonProperty { get; set; }

		[JsonProperty(PropertyName = "rev")]
		public string Rev { get { return RevJsonProperty; } set { RevJsonProperty = value; } }
		public bool ShouldSerializeRevJsonProperty() { return false; }

		[JsonProperty(PropertyName = SequenceIdJsonPropertyName)]
		public ulong SequenceId { get; set; }

		[JsonProperty(PropertyName = "_deleted")]
		private bool DeletedJsonProperty { get; set; }

		[JsonProperty(PropertyName = "deleted")]
		public bool Deleted { get { return DeletedJsonProperty; } set { DeletedJsonProperty = value; } }
		public bool ShouldSerializeDeletedJsonProperty() { return false; }

		[JsonProperty(PropertyName = "origin")]
		public string Origin { get; set; }

		/// <summary>
		/// Json.NET neither writes nor reads this value when handling the document body.
		/// </summary>
		[JsonIgnore]
		public ulong Cas { get; set; }

		/// <summary>
		/// Only flags the document and records who deleted it; nothing is removed from storage
		/// here.
		/// </summary>
		public void Delete(string deleter)
		{
			Deleted = true;
			Deleter = deleter;
		}

		public DocBaseModel() : base()
		{
			// GetType returns the runtime subclass, so a Contentful instance gets the docType
			// "contentful".
			DocType = CreateDocType(GetType());
		}

		public static string CreateDocType(Type classType)
		{
			// Lowercasing follows the current culture, and class names that differ only in case
			// map to the same doc type.
			return classType.Name.ToLower();
		}

		public static string CreateDocType<T>() where T : DocBaseModel
		{
			return CreateDocType(typeof(T));
		}

		public virtual void Modify(string modifier)
		{
			// Only null is rejected; an empty string is accepted, and ModifiedOn is left unchanged
			// here.
			if (modifier == null)
			{
				throw new ArgumentNullException("modifier");
			}

			Modifier = modifier;
		}

		public virtual string ToJSON()
		{
			var dataConverters = new Newtonsoft.Json.JsonConverter[] { NoSaveConverter.NoSaveInstance };
			return JsonConvert.SerializeObject(this, dataConverters);
		}

		public virtual IDictionary<string, object> ToJsonDictionary(bool serializeAll, bool lowercasePropertyNames)
		{
			return CouchbaseSerializer.ToJsonDictionary(this, serializeAll, lowercasePropertyNames);
		}

		public virtual IDictionary<string, object> ToJsonDictionary()
		{
			return this.ToJsonDictionary(false, false);
		}

		public virtual IDictionary<string, object> SerializeAllToJsonDictionaryLowercase()
		{
			return this.ToJsonDictionary(true, true);
		}

		public static T CreateAndPopulateFromJsonDictionary<T>(IDictionary<string, object> dict) where T : DocBaseModel, new()
		{
			return CouchbaseSerializer.CreateAndPopulateFromJsonDictionary<T>(dict);
		}

		public virtual void PopulateFromJsonDictionary(IDictionary<string, object> dict)
		{
			CouchbaseSerializer.PopulateFromJsonDictionary(this, dict);
		}

		public override string ToString()
		{
			return ToJSON();
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// The runtime types must match exactly, so a base instance never equals a subclass
			// instance, even when their fields are identical.
			if (obj.GetType() != GetType())
			{
				return false;
			}

			// Equality compares the full JSON text, so every serialized field counts, including
			// SequenceId and the timestamps.
			var myMap = this.ToJSON();
			var objMap = ((DocBaseModel)obj).ToJSON();

			return myMap.Equals(objMap);
		}

		public override int GetHashCode()
		{
			// Hashes only Id and SequenceId; with a null Id the result is just the hash of
			// SequenceId.
			return (Id != null ? Id.GetHashCode() : 0) ^ SequenceId.GetHashCode();
		}
	}
}
