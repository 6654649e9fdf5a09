/*
 * Keeps one country's lookup table, which maps each content key to rows, each row holding one
 * language version of a published Contentful entry. Publish checks whether the region appears in
 * the inbound country list and then creates, updates or removes the row for a document. When the
 * document's key has changed, Publish first moves the row, and it returns a word describing what
 * it did. Publish and Unpublish both remove rows through RemoveItem, which also drops a key whose
 * list becomes empty.
 */
namespace LANBEREX.Docstore.Models
{
    using Content;
    using Newtonsoft.Json.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using System.Linq;
    using System;

    /// <summary>
    /// Members without an explicit JsonProperty name are serialized in camelCase.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ReferenceLookup : DocBaseModel 
    {
        public const string IdPrefix = "lut";

        public ReferenceLookup()
        {
        }

        /// <summary>
        /// For country "de", the id is "lut", then IdSeparator, then "de", and the channels are
        /// "content-de" and "content_startup-de".
        /// </summary>
        public ReferenceLookup(string country)
        : this()
        {
            Id = CreateId(country);
            Channels = new List<string>() { "content-" + country, "content_startup-" + country };
        }

        public static string CreateId(string country)
        {
            // A null country throws rather than producing an id that ends in the separator.
            if (country == null) {
                throw new ArgumentNullException(nameof(country));
            }
            return string.Format("{0}{1}{2}", IdPrefix, IdSeparator, country);
        }

        [JsonProperty("country")]
        public string Country { get; set; }

        // key: <key>, value: array of { type {required}, docId {required}, lang  {required}, valueString, valueContextIds, image }
        [JsonProperty("lut")]
        public Dictionary<string, List<ReferenceLookupValue>> Lut { get; set; } = new Dictionary<string, List<ReferenceLookupValue>>();

        /// <summary>
        /// One row per language under a key. Null type, lang, valueString and valueContextIds
        /// values are left out of the JSON, while docId and image follow the serializer's default.
        /// </summary>
        public class ReferenceLookupValue 
        {
            [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
            public string Type;

            [JsonProperty("docId")]
            public string DocId;

            [JsonProperty("lang", NullValueHandling = NullValueHandling.Ignore)]
            public string Language;

            [JsonProperty("valueString", NullValueHandling = NullValueHandling.Ignore)]
            public string ValueString;

            [JsonProperty("valueContextIds", NullValueHandling = NullValueHandling.Ignore)]
            public string ValueContextIds;

            [JsonProperty(PropertyName = "image")]
            public string ImageUrl;
        }

        /// <summary>
        /// Returns "created", "updated", "duplicate" or "deleted", or an empty string when the
        /// region is absent and the key has no list.
        /// </summary>
        public string Publish(string docId, LANBEREX.Content.Models.Contentful contentfulDoc, string region, JArray inboundCountry)
        {
            var key = contentfulDoc.RawContent.SelectToken("$.fields.key").ToString();
            string updateType = string.Empty, oldKey = string.Empty;
            List<ReferenceLookupValue> entry = new List<ReferenceLookupValue>();
            if ((docId == null) && (key == null)) {
                throw new ArgumentException("Doc ID and key must be set");
            }

            // On a miss, TryGetValue sets entry to null, which marks the key as new below.
            this.Lut.TryGetValue(key, out entry);

            // Country exists in the payload
            if (inboundCountry.Any(t => t.Value<string>() == region))
            {
                var entryFound = false;
                // Key Update
                if (IsKeyUpdated(docId, this.Lut, out oldKey)) {
                    if (!string.IsNullOrEmpty(oldKey) && oldKey != key) {
                        this.Lut.TryGetValue(oldKey, out entry);
                        RemoveItem(docId, entry, oldKey);
                        return Publish(docId, contentfulDoc, region, inboundCountry);
                    }
                }
                
                if (entry == null)
                {
                    // entry does not exist in the dictionary, add it
                    entry = new List<ReferenceLookupValue>();
                    // The new empty list is registered before any row is added, so the row added
                    // below ends up in the dictionary.
                    this.Lut.Add(key, entry);
                }
                else
                {
                    updateType = "updated";
                    foreach(var item in entry)
                    {
                        // row with same language exists
                        var language = contentfulDoc.RawContent.SelectToken("$.fields.language")?.ToString();
                        // Rows are matched by language only; a null language matches a row whose
                        // language is also null.
                        if (item.Language == language)
                        {
                            if (item.DocId != docId) {
                                // A row for this language owned by another document is
                                // overwritten, and its DocId becomes docId; this is reported as
                                // "duplicate".
                                updateType = "duplicate";
                            }
                            UpdateEntry(contentfulDoc, item, docId);
                            entryFound = true;
                            break;
                        }
                    }
                }
                
                // Reached for a new key, or when no row has this language; the result becomes
                // "created" even if "updated" was set above.
                if (!entryFound) 
                {
                    // need to add it
                    ReferenceLookupValue row = new ReferenceLookupValue();
                    UpdateEntry(contentfulDoc, row, docId);
                    entry.Add(row);
                    updateType = "created";
                }
            }
            else if (entry != null) 
            {
                // Need to remove it
                RemoveItem(docId, entry, key);
                updateType = "deleted";
            }

            return updateType;
        }

        private void RemoveItem(string docId, List<ReferenceLookupValue> entry, string key)
        {
            foreach(var item in entry)
            {
                if (item.DocId == docId) 
                {
                    // The break right after Remove is needed because continuing a foreach over a
                    // modified List throws InvalidOperationException; as a result, only the first
                    // row with docId is removed.
                    entry.Remove(item);
                    if (!entry.Any()) 
                    {
                        this.Lut.Remove(key);
                    }
                    break;
                }
            }
        }

        private bool UpdateEntry(LANBEREX.Content.Models.Contentful contentfulDoc, ReferenceLookupValue item, string docId)
        {
            // referenceTypeLookup is read without a null check, so the entry must contain it; the
            // other fields become null when absent. The method always returns true.
            item.Type = contentfulDoc.RawContent.SelectToken("$.fields.referenceTypeLookup").ToString();

            item.ValueString = contentfulDoc.RawContent.SelectToken("$.fields.valueString")?.ToString();
            item.DocId = docId;
            item.ImageUrl = GetImageAssetFile(contentfulDoc.Assets);
            item.Language = contentfulDoc.RawContent.SelectToken("$.fields.language")?.ToString();
            item.ValueContextIds = contentfulDoc.RawContent.SelectToken("$.fields.valueContext.sys.id")?.ToString();

            return true;
        }

        /// <summary>
        /// Returns the URL of the first asset that has one, in dictionary enumeration order;
        /// returns null when assets is null or no asset has a URL.
        /// </summary>
        private string GetImageAssetFile(Dictionary<string, Asset> assets) {
            if (assets != null) {
                foreach (KeyValuePair<string, Asset> element in assets) {
                    var asset = element.Value;
                    if (asset.AssetFile?.FullyQualifiedUrl != null) {
                        return asset.AssetFile.FullyQualifiedUrl;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Does nothing when the key has no list or no row holds docId.
        /// </summary>
        public void Unpublish(string docId, LANBEREX.Content.Models.Contentful contentfulDoc)
        {
            var key = contentfulDoc.RawContent.SelectToken("$.fields.key").ToString();
            List<ReferenceLookupValue> entry; 

            if (this.Lut.TryGetValue(key, out entry))
            {
                RemoveItem(docId, entry, key);
            }
        }

        /// <summary>
        /// Scans every key and returns the first one holding a row owned by docId. It also returns
        /// true when that key equals the current one, a case Publish checks separately.
        /// </summary>
        private bool IsKeyUpdated(string docId, Dictionary<string, List<ReferenceLookupValue>> lut, out string key)
        {
#pragma warning disable IDE0007 // Use implicit type
#pragma warning disable SA1121 // Use built-in type alias
            foreach (KeyValuePair<string, List<ReferenceLookupValue>> entry in lut)
#pragma warning restore SA1121 // Use built-in type alias
#pragma warning restore IDE0007 // Use implicit type
            {
#pragma warning disable IDE0007 // Use implicit type
#pragma warning disable SA1121 // Use built-in type alias
                foreach (ReferenceLookupValue item in entry.Value)
#pragma warning restore SA1121 // Use built-in type alias
#pragma warning restore IDE0007 // Use implicit type
                {
                    if (item.DocId == docId)
                    {
                        key = entry.Key;
                        return true;
                    }
                }
            }

            key = null;
            return false;
        }
    }
}
