/*
 * Wraps a workflow as a content document whose identity comes from its root Dialog: ContentId,
 * revision, locale, countries, preload flag and virtual content type all come from Root. Assigning
 * Root copies those values over and then appends generated channels, using DataPreloader to decide
 * preloading.
 */
using LANBEREX.Docstore.Content.Extensions;
using LANBEREX.Docstore.Content.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Content
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class WorkflowDoc : ContentDocument
    {
        public const string IdPrefix = "wrk";

        private string _contentType = null;
        private int _contentRevision = 0;

        public List<Dialog> Dialogs { get; set; }

        public List<DynamicChoice> Choices { get; set; }

        [JsonIgnore]
        private Dialog _root;

        public WorkflowDoc() : base()
        {
        }

        /// <summary>
        /// Joins the prefix, locale and content id with IdSeparator. For example, locale "de" and
        /// id "abc" give "wrk", separator, "de", separator, "abc".
        /// </summary>
        public static string CreateId(string contentId, string locale)
        {
            return $"{IdPrefix}{IdSeparator}{locale}{IdSeparator}{contentId}";
        }

        [JsonProperty(PropertyName = "contentId")]
        public override string ContentId
        {
            get
            {
                if (this.Root != null)
                    return this.Root.ContentId;

                return null;
            }
            // The setter ignores its value, so deserializing "contentId" has no effect and the id
            // always follows Root.
            set {; }
        }

        public override string ContentType
        {
            get
            {
                return _contentType == null ? "workflow" : _contentType;
            }
            set
            {
                _contentType = value;
            }
        }

        public int ContentRevision
        {
            get
            {
                // Cached once it is positive. While there is no root, or the root's revision is 0,
                // it is looked up again on every read.
                if (this._contentRevision > 0)
                    return _contentRevision;

                _contentRevision = this.Root != null ? this.Root.ContentRevision : 0;
                return _contentRevision;
            }
            set {; }
        }

        // Root Dialog
        [JsonProperty(PropertyName = "root")]
        public Dialog Root
        {
            get
            {
                return _root;
            }

            set
            {
                this._root = value;
                // Expects a non-null value. Preload is copied before SetChannels runs because
                // ShouldPreloadDocument returns early on the document's own Preload flag.
                this.Locale = this._root.Language;
                this.Countries = this._root.Countries;
                this.Preload = this._root.Preload;
                SetChannels(this.Countries, this.ChannelRoots);
            }
        }

        [JsonIgnore]
        public string VirtualContentType
        {
            get
            {
                return this.Root?.VirtualContentType;
            }
        }

        private void SetChannels(List<String> countries, String[] channelRoots)
        {
            this.Channels.AddRange(ContentChannels.GenerateChannels(channelRoots, DataPreloader.GetInstance().ShouldPreloadDocument(this), countries));
            this.Channels = ContentChannels.CleanChannelList(this.Channels);
        }

        public override void MergeContent(ContentDocument inDocD)
        {
            base.MergeContent(inDocD);
            WorkflowDoc wfd = inDocD as WorkflowDoc;
            if (wfd == null)
                return;

            this._contentRevision = wfd.ContentRevision;
            // The incoming root is given the incoming document's Preload first, so the Root setter
            // below copies that same value back instead of overwriting it with the root's own
            // flag.
            wfd.Root.Preload = this.Preload = wfd.Preload;
            this.Root = wfd.Root;
            this.Dialogs = wfd.Dialogs;
            this.Choices = wfd.Choices;
        }
    }
}
