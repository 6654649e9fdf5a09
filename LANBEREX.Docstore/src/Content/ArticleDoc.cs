/*
 * Represents an article document that is built from raw JSON or merged from another ArticleDoc,
 * and is serialized under explicit JSON property names. SetRaw fills the category, title, minimum
 * app version and locale, then rebuilds Id from ContentId and Locale. The hero image URL has no
 * field of its own at first: it is looked up among Assets and cached in _url, and setting it
 * writes through to that asset's file. MergeContent copies the article fields from another
 * instance after the base merge.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using LANBEREX.Docstore.Content.Extensions;

namespace LANBEREX.Docstore.Content
{
    public class ArticleDoc : ContentDocument
    {
        /// <summary>
        /// Keyed asset collection searched by GetHeroImageAssetFile, which skips the search when it
        /// is null.
        /// </summary>
        private Dictionary<string, Asset> _assets;
        /// <summary>
        /// Cached hero image URL; null means not resolved yet, so the getter searches Assets again
        /// on each read.
        /// </summary>
        private string _url;
        #region public properties

        [JsonProperty(PropertyName = "author")]
        public string Author { get; set; }

        [JsonProperty(PropertyName = "authorLogoUrl")]
        public string AuthorLogoUrl { get; set; }

        [JsonProperty(PropertyName = "readingTime")]
        public int ReadingTime { get; set; }

        [JsonProperty(PropertyName = "htmldoc")]
        public string HtmlDoc { get; set; }

        [JsonProperty(PropertyName = "Assets")]
        public Dictionary<string, Asset> Assets
        {
            get
            { 
                return _assets;
            }
            set
            {
                _assets = value;
            }
        }

        #endregion public properties

        #region constructor + methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ArticleDoc"/> class.
        /// </summary>
        public ArticleDoc() : base()
        {
            _assets = new Dictionary<string, Asset>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArticleDoc" /> class.
        /// </summary>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="contentId">The content identifier.</param>
        /// <param name="contentRevision">The content revision.</param>
        /// <param name="locale">Locale</param>
        public ArticleDoc(string contentType, string contentId, int contentRevision, string locale)
            : base(contentType, contentId, contentRevision, locale)
        {
            // Id combines the content id and locale through CreateId; SetRaw recomputes it the
            // same way.
            this.Id = ContentDocument.CreateId(contentId, locale);
            _assets = new Dictionary<string, Asset>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArticleDoc" /> class that generates
        /// doc from raw content with all global properties set.
        /// </summary>
        /// <param name="rawContent">Raw content as JSON Object for the article.</param>
        /// <param name="allCountries">List of all target countries.</param>
        public ArticleDoc(JObject rawContent, List<string> allCountries)
        {
            // All fields are filled through SetRaw, the same path used to apply raw content to an
            // existing instance.
            this.SetRaw(rawContent, allCountries);
        }

        /// <summary>
        /// Sets the raw content for the document.
        /// </summary>
        /// <param name="rawContent">The raw content.</param>
        /// <param name="allCountries">List of all target countries.</param>
        /// <returns></returns>
        public override void SetRaw(JObject rawContent, List<string> allCountries)
        {
            base.SetRaw(rawContent, allCountries);
            
            // Each lookup tries the nested "fields." key and passes the top-level key's value as
            // the fallback, so payloads in either shape are read.
            this.VirtualContentType = rawContent.StringValue("fields.articleCategory", rawContent.StringValue("articleCategory", null));
            this.Title = rawContent.StringValue("fields.title", rawContent.StringValue("title", null));
            this.MinimumAppVersion = rawContent.StringValue("fields.minSupportedAppVersion", rawContent.StringValue("minSupportedAppVersion", null));
            // An empty result keeps the current Locale instead of clearing it.
            var locale = rawContent.StringValue("fields.language", rawContent.StringValue(LocalePropertyName, string.Empty));
            if (!string.IsNullOrEmpty(locale))
            {
                this.Locale = locale;
            }
            // Must run after the locale is settled because Id depends on it; ContentId is used as
            // base.SetRaw left it.
            this.Id = ContentDocument.CreateId(this.ContentId, this.Locale);
        }

        #endregion constructor + methods

        [JsonProperty(PropertyName = VirtualContentTypePropertyName)]
        public string VirtualContentType { get; set; }

        [JsonProperty(PropertyName = "Title")]
        public string Title { get; set; }

        /// <summary>
        /// Read-only mirror of VirtualContentType in the JSON output; the setter discards values,
        /// so the two cannot differ.
        /// </summary>
        [JsonProperty(PropertyName = @"ftsTypeMapping")]
        public string FtsTypeMapping { 
            get
            {
                return this.VirtualContentType;
            }
            set
            {
                // No-op
            }
        }

        [JsonProperty(PropertyName = "HeroImageUrl")]
        public string HeroImageUrl
        {
            get
            {
                // A miss leaves _url null, so a later read can still find the hero image once
                // Assets changes; a found URL stays cached even if the asset's URL changes.
                if (_url == null)
                {
                    AssetFile assetFile = GetHeroImageAssetFile();
                    if (assetFile != null)
                    {
                        _url = assetFile.FullyQualifiedUrl;
                    }
                }
                return _url;
            }
            set
            {
                // Also writes the value into the hero asset's file so the URL in Assets matches;
                // setting null clears that Url, after which the asset no longer counts as the hero
                // image.
                _url = value;
                AssetFile assetFile = GetHeroImageAssetFile();
                if(assetFile != null)
                {
                    assetFile.Url = value;
                }
            }
        }

        public const string VirtualContentTypePropertyName = "virtualContentType";
        [JsonProperty(PropertyName = "minimumAppVersion")]
        public string MinimumAppVersion { get; set; }

        public override void MergeContent(ContentDocument newContent)
        {
            // A null document leaves this instance untouched, including the fields the base merge
            // would copy.
            if (newContent == null)
            {
                return;
            }
            base.MergeContent(newContent);
            ArticleDoc newArticleDocument = newContent as ArticleDoc;
            if (newArticleDocument != null)
            {
                Author = newArticleDocument.Author;
                AuthorLogoUrl = newArticleDocument.AuthorLogoUrl;
                ContentRevision = newArticleDocument.ContentRevision;
                VirtualContentType = newArticleDocument.VirtualContentType;
                // Assigned by reference, so both documents share one dictionary; this must come
                // before HeroImageUrl, whose setter writes into the hero asset found in these
                // Assets.
                Assets = newArticleDocument.Assets;
                Tags = newArticleDocument.Tags;
                HeroImageUrl = newArticleDocument.HeroImageUrl;
                HtmlDoc = newArticleDocument.HtmlDoc;
                Locale = newArticleDocument.Locale;
                Title = newArticleDocument.Title;
                MinimumAppVersion = newArticleDocument.MinimumAppVersion;
                // The setter ignores this value; the mapping already follows VirtualContentType
                // copied above.
                FtsTypeMapping = newArticleDocument.FtsTypeMapping;
                Ingredients = newArticleDocument.Ingredients;
            }
        }
        [JsonProperty(PropertyName = "ingredients")]
        public List<string> Ingredients { get; set; }

        public override bool IsRenderedContent()
        {
            return true;
        }

        /// <summary>
        /// Returns the first asset in dictionary order whose file has ImageId "heroImage" and a
        /// non-null Url, or null when Assets is null or nothing matches.
        /// </summary>
        private AssetFile GetHeroImageAssetFile()
        {
            if (this.Assets != null)
            {
                foreach (var assetKeyPair in this.Assets)
                {
                    var asset = assetKeyPair.Value;
                    if (asset.AssetFile != null &&
                        asset.AssetFile.ImageId == "heroImage" &&
                        asset.AssetFile.Url != null)
                    {
                        return asset.AssetFile;
                    }
                }
            }
            return null;
        }
    }
}
