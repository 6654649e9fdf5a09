/*
 * Content document built from a raw JSON entry. SetRaw and the four-argument constructor copy the
 * entry's identity, revision and type into the document and derive its Id from the source id;
 * SetRaw also reads the locale and hero image. MergeContent overwrites this document's content
 * fields with those of another, and FindIncludedEntry searches linked entries that are kept beside
 * the document but left out of its JSON.
 */
using System.Collections.Generic;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Content.Extensions;
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.Content.Models
{
	public class Contentful : ContentDocument
	{
		[JsonProperty(PropertyName = "heroImageId")]
		public string HeroImageId { get; set; }
		[JsonProperty(PropertyName = "rawContent")]
		public JObject RawContent { get; set; }
		public Dictionary<string, Asset> Assets { get; set; }

		[JsonProperty(PropertyName = "ftsTypeMapping")]
		public string FtsTypeMapping { get { return this.ContentType; } set { } }
		[JsonIgnore]
		public JArray IncludeEntries { get; set; } = new JArray();

		protected override string[] ChannelRoots { get; set; } = new string[] { "content_raw-", "content_backend-" };

		public Contentful() : base()
		{
			Assets = new Dictionary<string, Asset>();
		}

		public override void MergeContent(ContentDocument newContent)
		{
			base.MergeContent(newContent);
			this.ContentType = (newContent).ContentType;
			var c = newContent as Contentful;
			// When newContent is not a Contentful, these three fields become null rather than
			// keeping their previous values.
			RawContent = c?.RawContent;
			HeroImageId = c?.HeroImageId;
			Assets = c?.Assets;
		}

		public JObject FindIncludedEntry(string id)
		{
			try
			{
				// Any error during the scan, such as an array item that is not a JObject, ends the
				// search with null.
				foreach (JObject j in IncludeEntries)
				{
					if (j.StringValue("sys.id", string.Empty) == id)
					{
						return j;
					}
				}
			}
			catch
			{
				;
			}
			return null;
		}

		public override void SetRaw(JObject rawContent, List<string> allCountries)
		{
			base.SetRaw(rawContent, allCountries);
			RawContent = rawContent;
			// A missing or non-numeric revision leaves rev at 0.
			int.TryParse(JsonParser.GetString(rawContent, "sys.revision", string.Empty), out int rev);
			ContentRevision = rev;
			ContentId = JsonParser.GetString(rawContent, "sys.id", null);
			ContentType = JsonParser.GetString(rawContent, "sys.contentType.sys.id", null);
			// For articles, the type becomes the category from fields.articleCategory, falling
			// back to a top-level articleCategory; an empty category keeps "article".
			if (ContentType != null && ContentType.Equals("article"))
			{
				var articleCategory = JsonParser.GetString(rawContent, "fields.articleCategory", JsonParser.GetString(rawContent, "articleCategory", string.Empty));
				if (!string.IsNullOrEmpty(articleCategory))
				{
					ContentType = articleCategory;
				}
			}
			// Locale is overwritten only when a language is found; otherwise the earlier value
			// stays.
			var locale = JsonParser.GetString(rawContent, "fields.language", JsonParser.GetString(rawContent, LocalePropertyName, string.Empty));
			if (!string.IsNullOrEmpty(locale))
			{
				Locale = locale;
			}
			HeroImageId = JsonParser.GetString(rawContent, "fields.heroImage.sys.id", null);
			Id = CreateId(ContentId);
			Preload = false;
			// Assets are reset to empty and are not read from the raw entry.
			Assets = new Dictionary<string, Asset>();
		}

		public Contentful(string contentType, string sourceId, int sourceRevision, JObject rawContent) : base()
		{
			ContentType = contentType;
			ContentRevision = sourceRevision;
			RawContent = rawContent;
			ContentId = sourceId;
			Id = CreateId(ContentId);
			Assets = new Dictionary<string, Asset>();
		}

		public static string CreateId(string contentId)
		{
			return $"{RawIdPrefix()}{contentId}";
		}

		public static string RawIdPrefix()
		{
			// With IdSeparator "..", a source id abc becomes IdPrefix followed by "..raw..abc".
			return $"{IdPrefix}{IdSeparator}raw{IdSeparator}";
		}
	}
}
