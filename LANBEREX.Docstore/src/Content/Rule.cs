using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Docstore.Content.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Content
{
    /// <summary>
    /// Content type for Rule
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public sealed class Rule : ContentDocument
    {
        /// <summary>
        /// Written as the first word of the header line that SetRuleBodyFromJsonWithInserts puts at
        /// the top of every rule body.
        /// </summary>
        private const string RuleString = "Rule";
        /// <summary>
        /// Written in that header line just before the content revision.
        /// </summary>
        private const string RevString = "Rev";

        /// <summary>
        /// Indicates that this is a debug rule. TRUE = will only function while app in debug mode. FALSE, the default = non-debug. 
        /// </summary>
        public bool IsDebugRule { get; set; }

        /// <summary>
        /// If this rule will only execute on apps with a version below a certain max version
        /// </summary>
        public string MaximumSupportedAppVersion { get; set; }

        /// <summary>
        /// If this rule will only execute on apps with a version above a certain minimum version
        /// </summary>
        public string MinimumSupportedAppVersion { get; set; }

        /// <summary>
        /// The actual structured text of this rule, to be parsed by the Rule Engine on the device
        /// </summary>
        public string RuleBody { get; set; }

        /// <summary>
        /// Human-readable name of the rule.
        /// </summary>
        public string RuleName { get; set; }

        /// <summary>
        /// Internal name of the rule.
        /// </summary>
        public string RuleInternalName { get; set; }

        /// <summary>
        /// Indicates whether this rule has incoming references
        /// </summary>
        public bool HasReferences { get; set; }

        /// <summary>
        /// Comma separated list of Ids of the goal articles that are supported by this rule
        /// </summary>
        public string GoalReferenceIds { get; set; }

        /// <summary>
        /// Backing field for ContentId, so that setting it also sets Id.
        /// </summary>
        private string _contentId;

        /// <summary>
        /// The Contentful Id. There is no need to set the Id - it is deterministically generated based on ContentId and properly set upon setting ContentId
        /// </summary>
        public override string ContentId
        {
            get { return _contentId; }
            set
            {
                _contentId = value;
                // Id always follows ContentId. Setting a null or empty ContentId throws from
                // CreateId, and _contentId is already assigned when it does.
                Id = CreateId(_contentId);
            }
        }

        /// <summary>
        /// Parameterless constructor that the compiler won't create because I added another constructor
        /// </summary>
        public Rule()
        {
        }

        /// <summary>
        /// Constructs a rule from raw Contentful content.
        /// </summary>
        /// <param name="rawContent"></param>
        /// <param name="allCountries"></param>
        /// <param name="creator"></param>
        /// <param name="goalIds">List of Ids of the goal articles, if any, that this rule supports</param>
        public Rule(JObject rawContent, List<string> allCountries, string creator, List<string> goalIds = null) 
        {
            // A null or empty list leaves GoalReferenceIds unset, and no "Supports Goal" line is
            // added to the body.
            if (goalIds != null && goalIds.Any())
            {
                // Example: ids a and b become "a, b", with a space after each comma.
                GoalReferenceIds = string.Join(", ", goalIds.ToArray());
            }

            // Must run after GoalReferenceIds is set, because SetRaw builds the rule body and
            // reads that value.
            SetRaw(rawContent, allCountries);
            // This repeats the Id that the ContentId setter may already have set. It throws if
            // SetRaw left ContentId empty.
            Id = CreateId(ContentId);
        }

        /// <summary>
        /// The body builder runs last because it reads RuleName, the version limits and
        /// ContentRevision, which the earlier steps set. Each call also resets CreatedOn to the
        /// current UTC time.
        /// </summary>
        public override void SetRaw(JObject rawContent, List<string> allCountries)
        {
            base.SetRaw(rawContent, allCountries);
            SetRuleNameFromJson(rawContent);
            SetRuleInternalNameFromJson(rawContent);
            SetMinimumAppVersionFromJson(rawContent);
            SetMaximumAppVersionFromJson(rawContent);
            SetIsDebugRuleFromJson(rawContent);
            CreatedOn = DateTimeOffset.UtcNow;
            SetRuleBodyFromJsonWithInserts(rawContent);
        }

        public static string CreateId(string contentId)
        {
            if (string.IsNullOrEmpty(contentId))
                throw new ArgumentNullException("Cannot create a rule with an empty contentId. ");

            // Example: content id abc gives "con..abc".
            return "con.." + contentId; 
        }

        /// <summary>
        /// Every rule field, including null values, is overwritten from the incoming document. A
        /// document of a different type only gets the base merge.
        /// </summary>
        public override void MergeContent(ContentDocument inRuleDoc)
        {
            base.MergeContent(inRuleDoc);
            var rule = inRuleDoc as Rule;
            if (rule == null)
                return;
            RuleInternalName = rule.RuleInternalName;
            RuleName = rule.RuleName;
            RuleBody = rule.RuleBody;
            MinimumSupportedAppVersion = rule.MinimumSupportedAppVersion;
            MaximumSupportedAppVersion = rule.MaximumSupportedAppVersion;
            IsDebugRule = rule.IsDebugRule;
            HasReferences = rule.HasReferences;
            GoalReferenceIds = rule.GoalReferenceIds;
        }

       
        private void SetIsDebugRuleFromJson(JObject jObj)
        {
            // The nested "fields." path is tried first, then the flat key. A missing or
            // unparseable value gives false.
            var asStr = jObj.StringValue("fields.debugRule", jObj.StringValue("debugRule"));
            bool asBool;
            IsDebugRule = bool.TryParse(asStr, out asBool) && asBool;
        }

        private void SetMaximumAppVersionFromJson(JObject jObj)
        {
            MaximumSupportedAppVersion = jObj.StringValue("fields.ruleMaxVersion",
                jObj.StringValue("ruleMaxVersion"));
        }
        
        private void SetMinimumAppVersionFromJson(JObject jObj)
        {
            MinimumSupportedAppVersion = jObj.StringValue("fields.ruleMinVersion",
                jObj.StringValue("ruleMinVersion"));
        }


        /// <summary>
        /// Example result: "Rule Foo Rev 3", then the body, then "Supports Goal a, b", then the two
        /// When Version lines. Each optional line appears only when its value is non-empty.
        /// </summary>
        private void SetRuleBodyFromJsonWithInserts(JObject jObj)
        {
            //Grab our body
            var ruleBody = jObj.StringValue("fields.ruleBody", jObj.StringValue("ruleBody")); ;

            // Add standard lines across all rules
            ruleBody = $"{RuleString} {RuleName} {RevString} {ContentRevision}\n{ruleBody}";

            // in case we got rule body from contentful that ends with trailing spaces or \n's, lets remove
            ruleBody = ruleBody.TrimEnd(' ');
            // Spaces are trimmed before newlines, so a body ending in "\n " loses both. One ending
            // in " \n" keeps its space.
            ruleBody = ruleBody.TrimEnd('\n');

            // Supports Goal x.y.z
            var goalsStr = "";
            // Despite its name, goalsStr holds only the version lines. The goal line is appended
            // directly here.
            if (!string.IsNullOrEmpty(GoalReferenceIds))
            {
                ruleBody = ruleBody + '\n' + $"Supports Goal {GoalReferenceIds}";
            }

            if (!string.IsNullOrEmpty(MinimumSupportedAppVersion))
            {
                goalsStr = $"When Version >= \"{MinimumSupportedAppVersion}\"";
            }
            if (!string.IsNullOrEmpty(MaximumSupportedAppVersion))
            {
                // Puts a newline between the minimum and maximum lines only when both are present.
                if (!string.IsNullOrEmpty(goalsStr))
                {
                    goalsStr += '\n';
                }

                goalsStr += $"When Version <= \"{MaximumSupportedAppVersion}\"";
            }

            if (!string.IsNullOrEmpty(goalsStr))
            {
                ruleBody = ruleBody + '\n' + $"{goalsStr}";
            }
           
            RuleBody = ruleBody;
        }

        private void SetRuleNameFromJson(JObject jObj)
        {
            RuleName = jObj.StringValue("fields.ruleName", jObj.StringValue("ruleName"));
        }

        private void SetRuleInternalNameFromJson(JObject jObj)
        {
            RuleInternalName = jObj.StringValue("fields.internalName", jObj.StringValue("internalName"));
        }

    }
}
