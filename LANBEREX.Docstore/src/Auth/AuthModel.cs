/*
 * Defines configuration objects read from JSON through Newtonsoft, whose short JSON names such as
 * "authUrl" or "msgLmt" map onto readable C# properties, along with string constants for feature
 * and variable keys. ServiceOptions stores one base endpoint. Every other service endpoint is
 * derived from BaseUrl.Url on each read, so changing the base changes all of them.
 * DeepLinkerScheme turns its NavMap of raw link paths into DeepLinkPath entries once, on first
 * access, and splits off the {placeholder} variables.
 */
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Content.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Auth
{
    public class ApplicationOptions
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        // Indicates whether the application has CE Mark; if true additional FeatureSwitches specific to DiGA will be available to engineer
        [JsonProperty(PropertyName = "hasCEMark")]
        public bool? hasCEMark { get; set; }

        public const string KnownFeatureTypeSiteRotation = "siteRotation";
        public const string KnownFeatureTypeReminder = "reminders";
        public const string KnownFeatureTypePDRInsight = "pdrIns";  // Enables using PDR insight

        public const string KnownVarsNONFastBGHigh = "nonfastbghigh"; // Used for chat insights to contact HCP for NONFastBGHigh
        public const string KnownVarsNONFastBGLow = "nonfastbglow";  // Used for chat insights to contact HCP for NONFastBGLow

        public const string KnownVarsPremiumFeatureTags = "premiumFeatureTags";
    }

    public class DiGAChatTagOptions
    {
        public const string Diga1PrgTag = "DE DiGA 1 Program";
    }

    /// <summary>
    /// One endpoint: a Url plus optional per-verb URLs. The derived endpoints in ServiceOptions
    /// fill only the verbs they use and leave the rest null.
    /// </summary>
    public class AppServiceOptions
    {
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "post")]
        public string Post { get; set; }

        [JsonProperty(PropertyName = "put")]
        public string Put { get; set; }

        [JsonProperty(PropertyName = "del")]
        public string Delete { get; set; }

        /// <summary>
        /// Value equality: two instances are equal when all four strings match under ordinal,
        /// case-sensitive ==, and two nulls in the same slot count as a match.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is AppServiceOptions options &&
                   Url == options.Url &&
                   Post == options.Post &&
                   Put == options.Put &&
                   Delete == options.Delete;
        }

        /// <summary>
        /// Hashes the concatenated text. Null parts concatenate as empty, so instances that are
        /// equal under Equals always hash alike; for example, Url "a" with Post null hashes as "a".
        /// </summary>
        public override int GetHashCode()
        {
            return (Url + Post + Put + Delete).GetHashCode();
        }
    }

    /// <summary>
    /// Marked obsolete, so any use compiles with a warning that carries the attribute's message.
    /// </summary>
    [Obsolete("Use ClientOptions from LANBEREX.Common.Mobile instead")]
    public class ClientOptions
    {
        [JsonProperty(PropertyName = "authUrl")]
        public string AuthorityURL { get; set; }

        [JsonProperty(PropertyName = "authId")]
        public string AuthClientId { get; set; }

        [JsonProperty(PropertyName = "authCbUrl")]
        public string AuthCallbackURL { get; set; }

        [JsonProperty(PropertyName = "authAud")]
        public string AuthAudience { get; set; }

        [JsonProperty(PropertyName = "authIdTknProp")]
        public string AuthIdTokenPropertyBase { get; set; }
    }

    public class FacebookOptions
    {
        [JsonProperty(PropertyName = "id")]
        public string AppId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string AppName { get; set; }
    }

    public class ServiceOptions
    {
        [JsonProperty(PropertyName = "env")]
        public string AppEnvironment { get; set; }

        [JsonProperty(PropertyName = "authkey")]
        public string Authorization { get; set; }

        /// <summary>
        /// Only this endpoint is stored in JSON, under "base". The [JsonIgnore] properties below
        /// are rebuilt from its Url on each get and are never serialized.
        /// </summary>
        [JsonProperty(PropertyName = "base")]
        public AppServiceOptions BaseUrl { get; set; }

        [JsonIgnore]
        public AppServiceOptions Session
        {
            get
            {
                // Returns a new object on every read. If BaseUrl is null, the null-conditional
                // gives null, which concatenation treats as empty, so the result is just
                // "/userprofile/authSession". Url and Delete share the address, while Post and Put
                // stay null.
                return new AppServiceOptions
                {
                    Url = BaseUrl?.Url + "/userprofile/authSession",
                    Delete = BaseUrl?.Url + "/userprofile/authSession"
                };
            }
        }

        [JsonIgnore]
        public AppServiceOptions ResendVerificationEmail
        {
            get
            {
                return new AppServiceOptions
                {
                    Url = BaseUrl?.Url + "/userprofile/resendAuthenticationVerificationEmailMessage",

                };
            }
        }

        [JsonIgnore]
        public AppServiceOptions HasUserVerifiedEmailAddress
        {
            get
            {
                return new AppServiceOptions
                {
                    Url = BaseUrl?.Url + "/userprofile/hasUserVerifiedEmailAddress"

                };
            }
        }

        [JsonIgnore]
        public AppServiceOptions Chat
        {
            get
            {
                // Url and Post share "/chat/v2" under the base. Cognitive below builds on this
                // Url.
                return new AppServiceOptions
                {
                    Url = BaseUrl?.Url + "/chat/v2",
                    Post = BaseUrl?.Url + "/chat/v2"
                };
            }
        }

        [JsonIgnore]
        public AppServiceOptions Cognitive
        {
            get
            {
                // Chains through Chat, so a base of "B" yields "B/chat/v2/cognitive".
                return new AppServiceOptions
                {
                    Url = Chat?.Url + "/cognitive"
                };
            }
        }

        /// <summary>
        /// These plain ints default to 0 when the key is absent from the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "msgLmt")]
        public int ChatMessageLimit { get; set; }

        [JsonProperty(PropertyName = "retry")]
        public int RequestRetry { get; set; }

        [JsonProperty(PropertyName = "to")]
        public int Timeout { get; set; }
    }

    public class DeepLinkerOptions
    {
        [JsonProperty(PropertyName = "schm")]
        public List<DeepLinkerScheme> Schemes { get; set; }
    }

    public class DeepLinkerScheme
    {
        [JsonProperty(PropertyName = "appSchm")]
        public string AppScheme { get; set; }

        [JsonProperty(PropertyName = "ver")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "host")]
        public string Host { get; set; }

        [JsonProperty(PropertyName = "navMap")]
        public Dictionary<string, string> NavMap { get; set; }

        /// <summary>
        /// Lazy cache for PathToNavKeyMap. Once built it is never rebuilt, so changes to NavMap
        /// after the first read are not reflected.
        /// </summary>
        Dictionary<string, DeepLinkPath> _pathToNavKeyMap = null;

        [JsonIgnore]
        public Dictionary<string, DeepLinkPath> PathToNavKeyMap
        {
            get
            {
                if (_pathToNavKeyMap == null)
                {
                    _pathToNavKeyMap = new Dictionary<string, DeepLinkPath>();
                    if (this.NavMap != null)
                    {
                        foreach (KeyValuePair<string, string> kv in this.NavMap)
                        {
                            string path = kv.Key; // ignoring case at URI parsing, Not at the raw data stage
                            string navkey = kv.Value;
                            // Path starts as the whole key lowercased, and Destination is the
                            // NavMap value unchanged. Further down, the key itself is used in its
                            // original case.
                            DeepLinkPath deepLinkPath = new DeepLinkPath { Path = path.ToLower(), Destination = navkey };

                            // Extract Variables

                            // Matches {lots of stuff}
                            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(path, @"\{[A-Za-z0-9_]+\}");
                            // Placeholder names are added to Variables in order with their braces
                            // removed, and Path is cut back to the text before the first "/{".
                            // Example: "Item/{id}/{tab}" gives Variables id and tab, and Path
                            // "item". This cut expects the first placeholder to follow a slash.
                            if (matches != null && matches.Count > 0)
                            {
                                foreach (var match in matches)
                                {
                                    string variable = match.ToString();
                                    deepLinkPath.Variables.Add(System.Text.RegularExpressions.Regex.Replace(variable, @"\{|\}", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                                }
                                // Assign Path without variables
                                deepLinkPath.Path = path.Substring(0, path.IndexOf(@"/{")).ToLower();
                            }

                            // Supports overriding views -- platform code must specify in order they are parsed
                            if (!_pathToNavKeyMap.ContainsKey(path))
                            {
                                // Keyed by the raw NavMap key, braces and original case included,
                                // while the value carries the lowercased prefix used for matching.
                                _pathToNavKeyMap.Add(path, deepLinkPath);
                            }
                        }
                    }
                }
                return _pathToNavKeyMap;
            }
        }

    }
}
