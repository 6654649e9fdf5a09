/*
 * Defines the workflow nodes parsed from raw content JSON. A shared base reads the extension ids,
 * content context id and revision. Dialog adds a prompt with its choices, and DynamicChoice adds
 * one answer that links onward by FollowUpId. Each JSON constructor runs the base constructor
 * first and then fills its own fields; the parameterless constructors leave everything at its
 * defaults.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using LANBEREX.Docstore.Content.Helpers;
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Content.Extensions;

namespace LANBEREX.Docstore.Content
{
    public abstract class BaseWorkflowNode : IWorkflowNode
    {
        public String ContentId { get; set; }

        public String ContentContextId { get; set; }

        public int ContentRevision { get; set; }

        public String ExitUrl { get; set; }

        public List<string> Extensions { get; set; } = new List<string>();

        /// <summary>
        /// New nodes count as published unless something sets another status.
        /// </summary>
        public ContentPublishStatus.Status PublishStatus { get; set; } = ContentPublishStatus.Status.PUBLISHED;

        public BaseWorkflowNode()
        {
        }

        /// <summary>
        /// Expects rawContent to contain a "sys" object and each "extensions" entry to be an
        /// object. Each entry's sys.id is passed through Extension.CreateId before it is stored.
        /// </summary>
        public BaseWorkflowNode(JObject rawContent)
        {
            // Extensions
            var exts = JsonParser.GetArray(rawContent, "extensions", null);
            if (exts != null)
            {
                foreach (JToken extItem in exts)
                {
                    string extId = Extension.CreateId(JsonParser.GetString((JObject)extItem, "sys.id", null));
                    this.Extensions.Add(extId);
                }
            }
            this.ContentContextId = JsonParser.GetString(rawContent, "contentContext.sys.id", null);
            // A missing or non-numeric revision leaves rev at 0, because the result of TryParse is
            // not checked.
            int.TryParse((string)rawContent["sys"]["revision"], out int rev);
            this.ContentRevision = rev;
        }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Dialog : BaseWorkflowNode
    {

        public String Prompt { get; set; }

        public String PlainTextPrompt { get; set; }

        public List<DynamicChoice> Choices { get; set; }

        public String VirtualContentType { get; set; }

        public DynamicChoice CancelChoice { get; set; }

        public DynamicChoice NextChoice { get; set; }

        public String ChoiceType { get; set; }

        public List<String> Countries { get; set; } = new List<String>();

        public String Language { get; private set; }
        public string ChoiceLayout { get; set; }

        public String HtmlDoc { get; set; }
        public Boolean Preload { get; internal set; }

        public Dialog()
        {
        }

        public Dialog(JObject json) : base(json)
        {
            this.ContentId = JsonParser.GetString(json, "sys.id");
            // Each field is looked up at the top level first, with the "fields." path as the
            // default, so a top-level value wins when both exist.
            this.VirtualContentType = JsonParser.GetString(json, "startsWorkflow", JsonParser.GetString(json, "fields.startsWorkflow"));
            this.Prompt = JsonParser.GetString(json, "prompt", JsonParser.GetString(json, "fields.prompt"));
            if (this.Prompt != null)
                this.PlainTextPrompt = HtmlParser.StripHtml(this.Prompt);

            this.ChoiceLayout = JsonParser.GetString(json, "choiceLayout", JsonParser.GetString(json, "fields.choiceLayout"));
            this.ChoiceType = JsonParser.GetString(json, "choiceType", JsonParser.GetString(json, "fields.choiceType"));
            // Language and country are read only at the top level. Language defaults to an empty
            // string, and a missing country array leaves Countries empty.
            this.Language = JsonParser.GetString(json, "language", string.Empty);
            foreach (var item in JsonParser.GetArray(json, "country", new JArray()))
            {
                this.Countries.Add(item.ToString());
            }

            // WorkflowDoc copies Language, Countries and Preload from its root Dialog.
            this.Preload = ContentDocument.ParsePreloaded(json, "preloaded");
        }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class DynamicChoice : BaseWorkflowNode
    {
        public const String UserSentimentPositive = "Positive";
        public const String UserSentimentNegative = "Negative";

        private IWorkflowNode _followUp;

        public String Text { get; set; }
        public String IconSvg { get; set; }
        public String PlainText { get; set; }

        public String UserSentiment { get; set; }

        public List<ContentTag> Tags { get; set; } = new List<ContentTag>();

        public string FollowUpId { get; set; }

        [JsonIgnore]
        public IWorkflowNode FollowUp
        {
            get { return _followUp; }
            set
            {
                _followUp = value;
                if (_followUp != null)
                    FollowUpId = _followUp.ContentId;
                else
                    FollowUpId = null;
            }
        }

        [JsonIgnore]
        public string InputValue { get; set; }

        [JsonIgnore] // This is a special property that is NOT pushed to our state
        public Dictionary<string, object> LocalData { get; set; }

        public DynamicChoice()
        {
        }

        public DynamicChoice(JObject json) : base(json)
        {
            this.ContentId = JsonParser.GetString(json, "sys.id");
            this.Text = JsonParser.GetString(json, "responseText");
            if (this.Text != null)
                this.PlainText = HtmlParser.StripHtml(this.Text);

            this.IconSvg = JsonParser.GetString(json, "choiceIconSvg");
            // The follow-up id comes from followUp.sys.id, falling back to a "$ref" reference.
            this.FollowUpId = JsonParser.GetString(json, "followUp.sys.id", JsonParser.GetString(json, "followUp.$ref"));
            this.ContentContextId = JsonParser.GetString(json, "contentContext.sys.id", null);
            // Free text: the class constants supply the Positive and Negative values, but nothing
            // here checks the value against them.
            this.UserSentiment = JsonParser.GetString(json, "userSentiment", null);
        }
    }
}
