/*
 * Per-country document that tracks which content items are published, in which language, and how
 * they are grouped under content masters. LUT maps a normalized content id to its entry: language,
 * full doc id, visibility, master id and peer ids. CMLUT maps a normalized master id to an entry
 * whose PeerIds list that master's children. Publish and Unpublish change single items, while
 * PublishContentMaster and UnpublishContentMaster rewrite the grouping and the peer lists copied
 * into child entries. LookupId reads both tables and returns at most one full doc id per language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// This class is used to describe a collection of content which is translated between various languages as well as a mapping between 
    /// two various relationships.  One is a 1:M for Content Master to Content and the other is a 1:1 mapping of content to rules
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class ContentMasterLookup : DocBaseModel
    {
        public const string IdPrefix = "cma";
        public const string ContentMasterType = "contentMaster";

        /// <summary>
        /// The setter is private, but JsonProperty still lets Json.NET fill it when loading.
        /// </summary>
        [JsonProperty("country")]
        public string Country { get; private set; }
        /// <summary>
        /// Keys are normalized content ids; each value holds the published language, full doc id,
        /// visibility, master id and copied peer ids.
        /// </summary>
        [JsonProperty("lut")]
        public Dictionary<string, ContentEntry> LUT { get; set; } = new Dictionary<string, ContentEntry>(); //<old:new>
        /// <summary>
        /// Keys are normalized master ids; code in this class reads only each entry's PeerIds and
        /// ShowInApp.
        /// </summary>
        [JsonProperty("cmLut")]
        public Dictionary<string, ContentEntry> CMLUT { get; set; } = new Dictionary<string, ContentEntry>(); //<childId:CM_id>

        public ContentMasterLookup() { }

        public ContentMasterLookup(string country) : this()    /* constructor */
        {
            this.Id = CreateId(country);
            this.Country = country;
            // Example: country "de" gives id "cma..de" and channels "content-de" and
            // "content_startup-de".
            this.Channels = new List<string>()
             {
                 "content-" + country,
                 "content_startup-" + country
             };
        }

        public static string CreateId(string country)
        {
            if (country == null)
                throw new ArgumentNullException(nameof(country));

            return IdPrefix + ".." + country;
        }

        /// <summary>
        /// Returns a map from language to full doc id. The item's own entry is added first,
        /// regardless of ShowInApp, and a null Language there makes Add throw. Its peers follow,
        /// then the children of every visible master that lists the id. For peers and children, a
        /// language that is already present is skipped. Example: item a (en) with visible peers b
        /// (fr) and c (fr) yields {en: a's doc, fr: b's doc}.
        /// </summary>
        public Dictionary<string, string> LookupId(string contentId)
        {
            contentId = NormalizeContentId(contentId);
            Dictionary<string, string> result = new Dictionary<string, string>();
            ContentEntry entry = null;
            if (LUT.TryGetValue(contentId, out entry) == true)
            {
                result.Add(entry.Language, entry.FullDocId);
                foreach (string peerId in entry.PeerIds)
                {
                    AppendResult(result, peerId);
                }
            }
            // Also matches when contentId is itself a master id, because
            // FindAllContentMasterForPeer compares keys as well.
            var list = FindAllContentMasterForPeer(contentId);
            foreach (var KVP in list)
            {
                if (KVP.Value != null)
                {
                    foreach (string peerId in KVP.Value.PeerIds)
                    {
                        AppendResult(result, peerId);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// contentId is compared exactly as given, so callers must pass an already normalized id.
        /// ToList returns a snapshot, which stays valid even if CMLUT changes later.
        /// </summary>
        public List<KeyValuePair<string, ContentEntry>> FindAllContentMasterForPeer(string contentId)
        {
            // Note! We cannot just filter on Where(x => (x.Value.PeerIds.Contains(contentId) || x.Key == contentId)).  The CM_LUT.Value.PeerId collection always
            // represents standalone content (for example from the CM editor), in the future we will want to pass through a content master, thus the other filter
            // standaloneOrMasterId.  Hypothetical, if the localization service or UX provide the CM ID that would be great, then we can add a exact match filter
            // directly in the LUT.
            var standaloneOrMasterId =
                CMLUT.Where(x => (x.Value.PeerIds.Contains(contentId) || x.Key == contentId))  // match all standalone peerIds in the value, or if the masterId is provided.
                .Where(x => x.Value.ShowInApp == true);
            return standaloneOrMasterId.ToList();
        }

        /// <summary>
        /// Skips null ids, unknown ids, hidden entries, entries without a language, and languages
        /// already in the result, so the first id seen for a language wins.
        /// </summary>
        private void AppendResult(Dictionary<string, string> result, string contentId)
        {
            if (contentId != null)
            {
                var id = LookupLocaleAndFullId(contentId);
                string lang = id.lang;
                string fullDocId = id.fullId;
                if (lang != null && !result.ContainsKey(lang))
                {
                    result.Add(lang, fullDocId);
                }
            }
        }

        /// <summary>
        /// Returns (null, null) when the id is unknown, hidden or has no language; contentId must
        /// already be normalized.
        /// </summary>
        public (string lang, string fullId) LookupLocaleAndFullId(string contentId)
        {
            ContentEntry entry;
            if (LUT.TryGetValue(contentId, out entry) && entry.Language != null && entry.ShowInApp == true)
            {
                return (entry.Language, entry.FullDocId);
            }
            return (null, null);
        }

        /// <summary>
        /// When region is one of inboundRegions, the item is created or updated and made visible.
        /// Otherwise an existing entry is unpublished. The return is "success" when something
        /// changed and an empty string when the region is not inbound and no entry exists.
        /// inboundRegions must not be null.
        /// </summary>
        public string Publish(string fullDocId, string language, string region, List<string> inboundRegions, string contentType)
        {
            string status = "";
            if (fullDocId == null || language == null)
                throw new ArgumentException("Doc ID and Language must be set");
            string contentId = NormalizeContentId(fullDocId);
            ContentEntry entry;
            LUT.TryGetValue(contentId, out entry);

            if (inboundRegions.Any(t => t.ToString() == region))
            {
                if (entry == null)
                {
                    entry = new ContentEntry();
                    LUT.Add(contentId, entry);
                }

                // On a dictionary, FirstOrDefault yields a default pair with a null Value when
                // nothing matches, which is why Value is checked next.
                var contentMaster = CMLUT.FirstOrDefault(x => x.Value.PeerIds.Contains(contentId));
                if (contentMaster.Value != null)  //adding or updating a peer doc 
                {
                    // This copies the master's whole child list, including this item's own id.
                    // When no master lists the item, its existing PeerIds and ContentMasterId are
                    // left as they were.
                    entry.PeerIds = new List<string>(contentMaster.Value.PeerIds);
                    entry.ContentMasterId = contentMaster.Key;
                }

                if (entry.ShowInApp != true)
                    entry.ShowInApp = true;
                entry.Language = language;
                entry.FullDocId = fullDocId;
                status = "success";
            }
            else
            {
                if (entry != null)  //unpublish doc in the  Country list
                {
                    Unpublish(fullDocId, contentType);
                    status = "success";
                }
            }
            return status;
        }

        /// <summary>
        /// "contentMaster" removes the master grouping instead. "rule" deletes the entry from LUT.
        /// Any other type is only hidden, so its language, doc id and peers remain for a later
        /// Publish.
        /// </summary>
        public void Unpublish(string docId, string contentType)
        {
            if (contentType == ContentMasterType)
            {
                UnpublishContentMaster(docId);
                return;
            }

            string contentId = NormalizeContentId(docId);
            ContentEntry entry;
            if (LUT.TryGetValue(contentId, out entry))
            {
                if (contentType == "rule")
                {
                    LUT.Remove(contentId);
                }
                else
                {
                    entry.ShowInApp = false;
                }
            }
        }

        /// <summary>
        /// Detaches only children whose ContentMasterId still names this master, so a child moved
        /// to another master keeps its new grouping; the master is then removed from CMLUT. Unknown
        /// ids change nothing.
        /// </summary>
        private void UnpublishContentMaster(string masterId)
        {
            masterId = NormalizeContentId(masterId);
            ContentEntry entry;
            if (CMLUT.TryGetValue(masterId, out entry))
            {
                foreach (string childId in entry.PeerIds)
                {
                    ContentEntry contentEntry;
                    if (LUT.TryGetValue(childId, out contentEntry) && contentEntry.ContentMasterId == masterId)
                    {
                        contentEntry.PeerIds.Clear();
                        contentEntry.ContentMasterId = null;
                    }
                }
                CMLUT.Remove(masterId);
            }
        }

        /// <summary>
        /// Replaces a master's child list. childrenIds must not be null. Children already in LUT
        /// get this master id and the other children as peers. Example: children [a, b, c] give a
        /// the peers [b, c], b the peers [a, c] and c the peers [a, b]. Children not yet in LUT are
        /// recorded only in the master, and Publish links them later.
        /// </summary>
        public void PublishContentMaster(string masterId, List<string> childrenIds)
        {
            masterId = NormalizeContentId(masterId);
            ContentEntry cmEntry;
            CMLUT.TryGetValue(masterId, out cmEntry);
            if (cmEntry == null)
            {
                cmEntry = new ContentEntry();
                CMLUT.Add(masterId, cmEntry);
            }
            // Old children are detached before the list is cleared; clearing first would lose the
            // ids needed to reach them.
            foreach (string oldChildId in cmEntry.PeerIds)
            {
                ContentEntry oldEntry;
                if (LUT.TryGetValue(oldChildId, out oldEntry) && oldEntry.ContentMasterId == masterId)
                {
                    oldEntry.PeerIds.Clear();
                    oldEntry.ContentMasterId = null;
                }
            }
            cmEntry.PeerIds.Clear();

            // Ids are normalized before storage, so a full doc id and a bare id for the same child
            // end up as one key.
            foreach (string childId in childrenIds)
            {
                string normalizedChildId = NormalizeContentId(childId);
                cmEntry.PeerIds.Add(normalizedChildId);
                ContentEntry entry;
                if (LUT.TryGetValue(normalizedChildId, out entry))
                {
                    entry.PeerIds.Clear();
                    if (entry.ContentMasterId != masterId)
                    {
                        entry.ContentMasterId = masterId;
                    }
                    if (childrenIds != null)
                    {
                        foreach (string peerId in childrenIds)
                        {
                            string normalizedPeerId = NormalizeContentId(peerId);
                            if (normalizedPeerId != normalizedChildId)
                            {
                                entry.PeerIds.Add(normalizedPeerId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the last non-empty segment after splitting on IdSeparator. With a separator of
        /// "..", for example, "pfx..abc" gives "abc". An id made only of separators is returned
        /// unchanged, and a null id throws.
        /// </summary>
        public static string NormalizeContentId(string inputId)
        {
            string[] splitId = inputId.Split(new string[] { IdSeparator }, StringSplitOptions.RemoveEmptyEntries);
            if (splitId.Length == 0)
            {
                return inputId;
            }
            return splitId[splitId.Length - 1];
        }
    }

    /// <summary>
    /// Shared by both tables: LUT uses every field, while CMLUT entries use only PeerIds and
    /// ShowInApp.
    /// </summary>
    public class ContentEntry
    {
        [JsonProperty("m")]
        public string ContentMasterId;
        [JsonProperty("l")]
        public string Language;
        [JsonProperty("docId")]
        public string FullDocId;
        /// <summary>
        /// Defaults to true, so new entries and stored entries that lack "show" count as visible.
        /// </summary>
        [JsonProperty("show")]
        public bool ShowInApp { get; set; } = true;
        [JsonProperty("pids")]
        public List<string> PeerIds = new List<string>();
    }
}
