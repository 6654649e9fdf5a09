using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Content
{
    /// <summary>
    /// A tag entry (content type "contentTag") that content documents, goals and dialog choices
    /// carry. Name is the tag value and TagType its group, the pair that user profile tags store
    /// as Value and Type.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class ContentTag : IEquatable<ContentTag>
    {
        /// <summary>
        /// Put in front of a tag value to mark the user as not having that tag.
        /// </summary>
        public const string VirtualAntiTagPrefix = "anti_";

        public string ContentId { get; set; }
        public string Name { get; set; }
        public string TagType { get; set; }

        /// <summary>
        /// The text shown for the tag where a dialog names it.
        /// </summary>
        public string DisplayValue { get; set; }

        [JsonProperty(PropertyName = ContentDocument.LocalePropertyName)]
        public string Locale { get; set; }

        public ContentTag()
        {
        }

        public ContentTag(string contentId, string name, string tagType)
        {
            ContentId = contentId;
            Name = name;
            TagType = tagType;
        }

        /// <summary>
        /// The tag value without the anti-tag prefix, so a tag and its anti form share one base.
        /// </summary>
        public static string BaseTag(string value)
        {
            if (value != null && value.StartsWith(VirtualAntiTagPrefix, StringComparison.Ordinal))
            {
                return value.Substring(VirtualAntiTagPrefix.Length);
            }
            return value;
        }

        public ContentTag Clone()
        {
            return (ContentTag)MemberwiseClone();
        }

        public ContentTag CloneForLanguage(string locale)
        {
            var tag = Clone();
            tag.Locale = locale;
            return tag;
        }

        /// <summary>
        /// A tag is one content entry, so tags with the same ContentId are equal.
        /// </summary>
        public bool Equals(ContentTag other) => other != null && ContentId == other.ContentId;

        public override bool Equals(object obj) => Equals(obj as ContentTag);

        public override int GetHashCode() => ContentId?.GetHashCode() ?? 0;
    }
}
