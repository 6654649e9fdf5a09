namespace LANBEREX.Docstore.Content
{
    using Newtonsoft.Json;
    using Docstore;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Collections;
    using System.IO;
    using Helpers;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// Represents the metadata about a type of content. This metadata includes common informaiton like a Title, Description, Icon, etc.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ContentTypeInfo : DocBaseModel, IEquatable<ContentTypeInfo>
    {
        /// <summary>
        /// The static id prefix
        /// </summary>
        public const string IdPrefix = "cti";

        /// <summary>The list of selectable channels to sort data into</summary>
        private List<string> _channels;

        /// <summary>
        /// Gets the Content Types Countries.  contentTypes can be restricted to particular countries
        /// </summary>
        /// <value>The Country.</value>
        [JsonProperty(PropertyName = "country")]
        public List<string> Countries { get; set; } = new List<string>();

        /// <summary>
        /// The static icon attachment name
        /// </summary>
        public const string IconAttachmentName = "icon";

        /// <summary>
        /// PNG attachment mime type
        /// </summary>
        public const string AttachmentMimeTypePng = "image/png";

        /// <summary>
        /// JPG attachment mime type
        /// </summary>
        public const string AttachmentMimeTypeJpeg = "image/jpeg";

        /// <summary>
        /// Creates the id.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static string CreateId(string type)
        {
            // For example, "article" becomes "cti", then IdSeparator, then "article". Ids built
            // this way are what the icon attachment is stored under.
            return $"{IdPrefix}{IdSeparator}{type}";
        }

        /// <summary>
        /// Determines whether the specified identifier is content type information identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>
        /// <c>true</c> if the specified identifier is content type information identifier; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsContentTypeInfoId(string id)
        {
            // A null id returns false. The prefix is compared ignoring case, so "CTI.." matches as
            // well.
            return id != null && id.StartsWith(IdPrefix + "..", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Merges the content of the inDoc into this item but does not modify the Id or Type
        /// </summary>
        /// <param name="inDoc">The inDoc.</param>
        public void MergeContent(ContentTypeInfo inDoc)
        {
            // Id and Type are never touched, so a merged document keeps its own identity and
            // attachment key.
            if (inDoc != null)
            {
                ContentRevision = inDoc.ContentRevision;
                Flavor = inDoc.Flavor;
                ContentDocType = inDoc.ContentDocType;
                PrimaryColorHex = inDoc.PrimaryColorHex;
                ContentId = inDoc.ContentId;
                ContentType = inDoc.ContentType;
                DefaultIcon = inDoc.DefaultIcon;
                // The list is assigned by reference, so both instances share it afterwards.
                NestedContentTypes = inDoc.NestedContentTypes;
                // Countries are copied into a new list, so the two instances do not share it.
                if (inDoc.Countries != null)
                {
                    Countries = new List<string>(inDoc.Countries);
                }

                // A null dictionary on inDoc keeps this instance's current value. The scalar
                // fields above are overwritten even when inDoc's value is null.
                if (inDoc.LocalizedTitle != null)
                {
                    // A new dictionary is built, so later changes to inDoc's dictionary do not
                    // show up here.
                    LocalizedTitle = new Dictionary<string, string>(inDoc.LocalizedTitle);
                }

                if (inDoc.LocalizedDescription != null)
                {
                    LocalizedDescription = new Dictionary<string, string>(inDoc.LocalizedDescription);
                }
                if (inDoc.SelectorInfo != null)
                {
                    // A fresh SelectorMetaData is built, so this instance never shares the
                    // selector object with inDoc.
                    SelectorInfo = new SelectorMetaData
                    {
                        Priority = inDoc.SelectorInfo.Priority,
                        SelectionLimit = inDoc.SelectorInfo.SelectionLimit,
                        NestedContentSelectionLimit = inDoc.SelectorInfo.NestedContentSelectionLimit,
                        DefaultToOfflineContent = inDoc.SelectorInfo.DefaultToOfflineContent,
                        HideDuration = inDoc.SelectorInfo.HideDuration,
                        MaxLaunchCount = inDoc.SelectorInfo.MaxLaunchCount,
                        RefreshInterval = inDoc.SelectorInfo.RefreshInterval,
                        HideIfTopicPlanModeAndNoContentInPlan = inDoc.SelectorInfo.HideIfTopicPlanModeAndNoContentInPlan
                    };
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentTypeInfo"/> class.
        /// </summary>
        public ContentTypeInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentTypeInfo"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        public ContentTypeInfo(string type)
            : this()
        {
            Id = CreateId(type);
            Type = type;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentTypeInfo" /> class using raw contentful content
        /// </summary>
        /// <param name="rawContent">Content.</param>
        public ContentTypeInfo(JObject rawContent)
        {
            int rev;
            // The "sys" object must be present or the indexer chain throws. A missing or
            // non-numeric revision leaves the revision at 0.
            int.TryParse((string) rawContent["sys"]["revision"], out rev);
            ContentRevision = rev;
            ContentId = JsonParser.GetString(rawContent, "sys.id", string.Empty);
            ContentType = JsonParser.GetString(rawContent, "sys.contentType.sys.id", string.Empty);
            Type = JsonParser.GetString(rawContent, "fields.name", null);
            if (string.IsNullOrEmpty(Type))
            {
                // for non-published content
                Type = JsonParser.GetString(rawContent, "name", null);
            }
            // If neither name is found, Type is null and the id still gets the prefix and
            // separator with nothing after them.
            Id = CreateId(Type);

            JObject fields = (JObject)JsonParser.GetValue(rawContent, "fields.value", null);
            if (fields != null)
            {
                Flavor = JsonParser.GetString(fields, "flavor", null);
                ContentDocType = JsonParser.GetString(fields, "contentDocType", null);

                JObject selectorInfoToken = (JObject)JsonParser.GetValue(fields, "selectorInfo", null);
                if (selectorInfoToken != null)
                {
                    // JsonConvert builds this through the public parameterless constructor and
                    // binds camelCase properties. The string parsing in SelectorMetaData(JObject)
                    // does not run on this path.
                    SelectorInfo = JsonConvert.DeserializeObject<SelectorMetaData>(selectorInfoToken.ToString());
                }

                JObject localizedTitleToken = (JObject)JsonParser.GetValue(fields, "localizedTitle", null);
                if (localizedTitleToken != null)
                    LocalizedTitle = localizedTitleToken.ToObject<Dictionary<string, string>>();

                JObject localizedDescriptionToken = (JObject)JsonParser.GetValue(fields, "localizedDescription", null);
                if (localizedDescriptionToken != null)
                    LocalizedDescription = localizedDescriptionToken.ToObject<Dictionary<string,string>>();

                PrimaryColorHex = JsonParser.GetString(fields, "primaryColorHex", null);
                DefaultIcon = JsonParser.GetString(fields, "defaultIcon", null);

                JArray nestedContentTypesToken = JsonParser.GetArray(fields, "nestedContentTypes", null);
                if (nestedContentTypesToken != null)
                {
                    foreach (JToken tok in nestedContentTypesToken)
                    {
                        // The list is created lazily, so NestedContentTypes stays null when the
                        // array is missing or empty.
                        if (NestedContentTypes == null)
                            NestedContentTypes = new List<string>();

                        NestedContentTypes.Add((string)tok);
                    }
                }

                // Countries are read from the top-level fields.country, not from fields.value.
                // Because this loop sits inside the fields check, they are only collected when
                // fields.value exists.
                foreach (JToken tok in JsonParser.GetArray(rawContent, "fields.country", new JArray()))
                {
                    Countries.Add(tok.ToString());
                }

            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentTypeInfo"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="copy">The copy.</param>
        public ContentTypeInfo(string type, ContentTypeInfo copy) : this(type)
        {
            if (copy != null)
            {
                // The id and Type come from the type argument. MergeContent does not change them,
                // so only content is taken from the copy.
                MergeContent(copy);
            }
        }

        /// <summary>
        /// Gets the channels.
        /// </summary>
        /// <value>The channels.</value>
        [JsonProperty(PropertyName = "channels")]
        public override List<string> Channels
        {
            get
            {
                // Recomputed on every read from Countries and the preload decision, so a value
                // stored through the setter is replaced on the next read. GetType() is used so the
                // preload check also sees the properties of any subclass.
                _channels = ContentChannels.GenerateChannels(new []{ "content-" }, 
                    DataPreloader.GetInstance().ShouldPreloadDocument("contentTypeInfo", this.GetType().GetProperties(), this), Countries);
                return _channels;
            }
            set { _channels = value;}
        }

        /// <summary>
        /// Gets or sets the type of the content.
        /// </summary>
        /// <value>The type of the content.</value>
        [JsonProperty(PropertyName = "contentType")]
        public string ContentType { get; set; }

        /// <summary>
        /// Only applicable to root or container content types (i.e. relatedContent). These are the content types that
        /// are allowed as children
        /// </summary>
        /// <value>The nested content types.</value>
        public List<string> NestedContentTypes { get; set; }

        /// <summary>
        /// Raw Contentful SYS id
        /// </summary>
        /// <value>The contentful id.</value>
        [JsonProperty(PropertyName = "contentId")]
        public string ContentId { get; set; }

        /// <summary>
        /// Raw Contenfult revision number
        /// </summary>
        /// <value>The Contentful revision.</value>
        [JsonProperty(PropertyName = "contentRevision")]
        public int ContentRevision { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the flavor.
        /// </summary>
        /// <value>The flavor.</value>
        public string Flavor { get; set; }

        /// <summary>
        /// If the content is contained within a larger, versioned paper such as a module or Edition then
        /// this is the id of that document.
        /// </summary>
        /// <value>The content document type.</value>
        public string ContentDocType { get; set; }

        /// <summary>
        /// If available, will return a stream to the icon or null otherwise
        /// </summary>
        /// <param name="store">The store.</param>
        /// <returns>DocstoreAttachmentStream.</returns>
        public DocstoreAttachmentStream GetIconStream(IDocumentStore store)
        {
            // The attachment is looked up by Id, so Id must already be set before this is called.
            return store.GetFullAttachmentStream(Id, IconAttachmentName);
        }

        /// <summary>
        /// Saves the icon asynchronous.
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <param name="store">The store.</param>
        /// <param name="attachmentMimeType">Type of the attachment MIME.</param>
        /// <returns>Task.</returns>
        public async Task SaveIconAsync(Stream icon, IDocumentStore store, string attachmentMimeType)
        {
            // The synchronous save runs on a pool thread. The caller must keep the icon stream
            // open until the task completes.
            await Task.Run(() => store.SaveAttachment(this, IconAttachmentName, attachmentMimeType, icon));
        }

        /// <summary>
        /// OPTIONAL - A lookup table that contains per language releated titles for this content type. Used mainly
        /// as overrides of the root content after clone/new document comment strategies have been applied
        /// </summary>
        public Dictionary<string,string> LocalizedTitle { get; set; }

        /// <summary>
        /// OPTIONAL - A lookup ble that contains per language related description for this content type. Used mainly
        /// as overrides of the root content after clone/new document comment strategies have been applied
        /// </summary>
        public Dictionary<string, string> LocalizedDescription { get; set; }

        /// <summary>
        /// Path to the default icon within the app bundle
        /// </summary>
        public string DefaultIcon { get; set; }

        /// <summary>
        /// Primary color of the content type as a hex string
        /// </summary>
        public string PrimaryColorHex { get; set; }

        /// <summary>
        /// Optional per type metadata used for automatic content selection from clients such as tablets
        /// </summary>
        public SelectorMetaData SelectorInfo { get; set; }

        /// <summary>
        /// determine if the current object is deep equal to the instance passed in
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as ContentTypeInfo);
        }

        /// <summary>
        /// method to implement the deep comparion for the two LocalizedTitle dictionaries
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        private static bool DictionaryEquals(Dictionary<string, string> first, Dictionary<string, string> second)
        {
            if (first == null && second == null)
            {
                return true;
            }
            if ((first == null && second != null) || (first !=null && second == null))
            {
                return false;
            }
            // Except compares whole key/value pairs, so a shared key with a different value counts
            // as a difference. For example, {"en":"A"} against {"en":"B"} yields false. With equal
            // counts and unique keys, an empty difference means both hold the same pairs.
            return first.Count == second.Count && !first.Except(second).Any();
        }


        /// <summary>
        /// generate the hashcode for the object
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Equal instances always share Type and Flavor, so hashing only their concatenation
            // keeps hashes consistent with Equals. For example, Type "quiz" with Flavor null
            // hashes the string "quiz".
            return (Type + Flavor)?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// determine if the current object is equal to the one passed in using our definition of equals
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(ContentTypeInfo other)
        {
            if (other == null)
            {
                return false;
            }

            // Only Type, Flavor, ContentDocType, PrimaryColorHex and the two localized
            // dictionaries take part. Ids, revision, icon, nested types, countries and
            // SelectorInfo may differ between two instances that compare equal.
            return string.Equals(Type, other.Type) && string.Equals(Flavor, other.Flavor) &&
                   string.Equals(ContentDocType, other.ContentDocType) &&
                   string.Equals(PrimaryColorHex, other.PrimaryColorHex) &&
                   DictionaryEquals(LocalizedTitle, other.LocalizedTitle) &&
                   DictionaryEquals(LocalizedDescription, other.LocalizedDescription);
        }

        /// <summary>
        /// Returns the best version of the Title that matches the profile language list. Design to be used from native apps that have not provided localized strings locally
        /// </summary>
        /// <param name="languagePreferences">Ordered list of preferred locales.</param>
        /// <returns></returns>
        public string GetTitle(IEnumerable<string> languagePreferences)
        {
            return GetLocalizedString(LocalizedTitle, languagePreferences);
        }

        /// <summary>
        /// Returns the best version of the description that matches the profile language list. Designed to be used from native apps that have not provided localized strings locally
        /// </summary>
        /// <param name="languagePreferences">Ordered list of preferred locales.</param>
        /// <returns></returns>
        public string GetDescription(IEnumerable<string> languagePreferences)
        {
            return GetLocalizedString(LocalizedDescription, languagePreferences);
        }

        /// <summary>
        /// Gets the localized string.
        /// </summary>
        /// <param name="lookup">The lookup.</param>
        /// <param name="languagePreferences">The language preferences.</param>
        /// <returns></returns>
        private static string GetLocalizedString(IDictionary<string, string> lookup, IEnumerable<string> languagePreferences)
        {
            // A missing or empty lookup yields null rather than an empty string.
            if (lookup == null || lookup.Count < 1)
                return null;

            // With a single entry, or no preferences, that entry is returned whatever its
            // language.
            if (lookup.Count == 1 || languagePreferences == null)
                return lookup.First().Value;

            string candidate = null;
            // attempt language matching first
            foreach (string lang in languagePreferences)
            {
                // Preferences are tried in order and must match a key exactly; blank entries are
                // skipped. For example, preferences ["fr-CA","fr"] against keys {"en","fr"} return
                // the "fr" value.
                if (!string.IsNullOrWhiteSpace(lang) && lookup.TryGetValue(lang, out candidate))
                    return candidate;
            }

            // No preference matched, so this falls back to whichever entry the dictionary
            // enumerates first.
            return lookup.First().Value;
        }

        /// <summary>
        /// Defines metadata along fields needed by the Content selector process bundled with the hde clients
        /// </summary>
        [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
        public class SelectorMetaData
        {
            /// <summary>
            /// Priority 0, 1, or 2 where 0 is highest
            /// </summary>
            public long Priority { get; set; }

            /// <summary>
            /// 0 means dont' force download, 1 means once a very app launch, 2 means only once a week
            /// </summary>
            public int SelectionLimit { get; set; }

            /// <summary>
            /// Format is [days.]hours:minutes:seconds
            /// </summary>
            public TimeSpan? RefreshInterval { get; set; }

            /// <summary>
            /// When this content is displayed, how long should it be hidden for
            /// </summary>
            public TimeSpan? HideDuration { get; set; }

            /// <summary>
            /// When this content is displayed, how many times should be be hidden for
            /// </summary>
            public int MaxLaunchCount { get; set; }

            /// <summary>
            /// Default to the local bundled content if downloads fails
            /// </summary>
            public bool DefaultToOfflineContent { get; set; }

            /// <summary>
            /// Defines the number restricting the number of nested content pieces to select
            /// </summary>
            public int NestedContentSelectionLimit { get; set; } = 1;

            /// <summary>
            /// Indicates whether this content type should be hidden if the mode is topic plan and there is no
            /// content in the plan
            /// </summary>
            public bool HideIfTopicPlanModeAndNoContentInPlan { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="ContentTypeInfo.SelectorMetaData"/> class.
            /// </summary>
            public SelectorMetaData()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ContentTypeInfo.SelectorMetaData"/> class.
            /// </summary>
            /// <param name="json">The json.</param>
            public SelectorMetaData(JObject json)
            {
                string sPriority = JsonParser.GetString(json, "priority", null);
                // A missing or non-numeric priority leaves the default of 0, which is the highest
                // priority.
                if (long.TryParse(sPriority, out var lPriority))
                {
                    Priority = lPriority;
                }

                string sSelectionLimit = JsonParser.GetString(json, "selectionLimit", null);
                if (int.TryParse(sSelectionLimit, out var iSelectionLimit))
                {
                    SelectionLimit = iSelectionLimit;
                }

                string sNestedContentSelectionLimit = JsonParser.GetString(json, "nestedContentSelectionLimit", null);
                // An unparsable value keeps the default of 1, not 0.
                if (int.TryParse(sNestedContentSelectionLimit, out iSelectionLimit))
                {
                    NestedContentSelectionLimit = iSelectionLimit;
                }

                string sDefaultToOfflineContent = JsonParser.GetString(json, "defaultToOfflineContent", null);
                if (bool.TryParse(sDefaultToOfflineContent, out var bDefaultToOfflineContent))
                {
                    DefaultToOfflineContent = bDefaultToOfflineContent;
                }

                string sHideIfTopicPlanModeAndNoContentInPlan = JsonParser.GetString(json, "hideIfTopicPlanModeAndNoContentInPlan", null);
                if (bool.TryParse(sHideIfTopicPlanModeAndNoContentInPlan, out bDefaultToOfflineContent))
                {
                    HideIfTopicPlanModeAndNoContentInPlan = bDefaultToOfflineContent;
                }

                string sRefreshInterval = JsonParser.GetString(json, "refreshInterval", null);
                if (sRefreshInterval != null)
                {
                    try
                    {
                        // Format is [days.]hours:minutes:seconds. For example, "1.02:30:00" is 1
                        // day, 2 hours and 30 minutes.
                        TimeSpan timeSpan = TimeSpan.Parse(sRefreshInterval);
                        RefreshInterval = timeSpan;
                    }
                    catch (FormatException)
                    {
                        // A bad value is only logged, and RefreshInterval stays null.
                        Console.WriteLine("{0}: Bad Format", sRefreshInterval);
                    }
                    catch (OverflowException)
                    {
                        Console.WriteLine("{0}: Overflow", sRefreshInterval);
                    }
                }

                string sHideDuration = JsonParser.GetString(json, "hideDuration", null);
                if (sHideDuration != null)
                {
                    try
                    {
                        TimeSpan timeSpan = TimeSpan.Parse(sHideDuration);
                        HideDuration = timeSpan;
                    }
                    catch (FormatException)
                    {
                        // A bad value is only logged, and HideDuration stays null.
                        Console.WriteLine("{0}: Bad Format", sHideDuration);
                    }
                    catch (OverflowException)
                    {
                        Console.WriteLine("{0}: Overflow", sHideDuration);
                    }
                }

                string sMaxLaunchCount = JsonParser.GetString(json, "maxLaunchCount", null);
                if (sMaxLaunchCount != null)
                {
                    int maxLaunchCount;
                    // A present but non-numeric value sets MaxLaunchCount to 0.
                    int.TryParse(sMaxLaunchCount, out maxLaunchCount);
                    MaxLaunchCount = maxLaunchCount;
                }   
            }

            /// <summary>
            /// Determines whether the specified object is equal to the current object.
            /// </summary>
            /// <param name="obj">The object to compare with the current object.</param>
            /// <returns>
            ///   <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                SelectorMetaData comp = obj as SelectorMetaData;

                if (comp == null)
                {
                    return false;
                }

                // HideIfTopicPlanModeAndNoContentInPlan does not take part in this comparison.
                return this.Priority == comp.Priority &&
                       this.SelectionLimit == comp.SelectionLimit &&
                       this.NestedContentSelectionLimit == comp.NestedContentSelectionLimit &&
                       this.RefreshInterval == comp.RefreshInterval &&
                       this.HideDuration == comp.HideDuration &&
                       this.MaxLaunchCount == comp.MaxLaunchCount &&
                       this.DefaultToOfflineContent == comp.DefaultToOfflineContent;
            }

            /// <summary>
            /// Serves as a hash function for a particular type.
            /// </summary>
            /// <returns>
            /// A hash code for the current <see cref="T:System.Object" />.
            /// </returns>
            public override int GetHashCode()
            {
                // ReSharper disable once NonReadonlyMemberInGetHashCode
                return this.Priority.GetHashCode();
            }
        }
    }
}
