/*
 * Carries a user's choice about a piece of content as JSON with camelCase property names, and the
 * choice type is written by name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ContentSelectionPayload
    {
        /// <summary>
        /// Marked JsonIgnore, so the ToString output never includes the timestamp.
        /// </summary>
        [JsonIgnore]
        public DateTimeOffset Timestamp;

        public string ChoiceId { get; set; }

        /// <summary>
        /// Written as the member name, for example "Next", not its number 1.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ChoiceType TheChoiceType { get; set; }

        public List<JObject> Extensions { get; set; }

        public string ContentContext { get; set; }

        public enum ChoiceType
        {
            Default,
            Next,
            Cancel
        }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
