/*
 * Serializable shapes for an intent-recognition result: scored intents, entities with start and
 * end indexes and resolutions, composite entities with children, and cached intent-to-response
 * mappings. Newtonsoft.Json attributes bind the JSON keys entity, intent and map, and Resolution
 * derives StringValues each time Values is assigned.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.Model.Cognitive
{
    [Serializable]
    public class CognitiveIntentRecommendation
    {
        public IEnumerable<Intent> Intents { get; set; }

        public IEnumerable<Entity> Entities { get; set; }

        public IEnumerable<CompositeEntity> CompositeEntities { get; set; }
    }

    public class CompositeEntity
    {
        public string ParentType { get; set; }

        public String Value { get; set; }

        public IEnumerable<ChildEntity> Children { get; set; }
    }

    [Serializable]
    public class Entity
    {
        /// <summary>
        /// The key "entity" binds to Name, and unattributed properties use Json.NET's default name
        /// matching.
        /// </summary>
        [JsonProperty(PropertyName = "entity")]
        public string Name { get; set; }

        public string Type { get; set; }

        public Resolution Resolution { get; set; }

        public int StartIndex { get; set; }

        public int EndIndex { get; set; }
    }

    [Serializable]
    public class Resolution
    {
        List<object> _values;
        /// <summary>
        /// The setter rebuilds StringValues: null gives null, and otherwise only string items are
        /// kept, in order, so ["a", 3, "b"] yields ["a", "b"]; later edits to the list itself do
        /// not refresh it.
        /// </summary>
        public List<object> Values
        {
            get
            {
                return _values;
            }
            set
            {
                _values = value;
                if (_values == null)
                {
                    StringValues = null;
                    return;
                }

                StringValues = new List<string>();
                foreach (var obj in _values)
                {
                    if (obj is string)
                    {
                        StringValues.Add(obj as string);
                    }
                }
            }
        }

        /// <summary>
        /// Not serialized, and filled by the Values setter unless it is assigned directly.
        /// </summary>
        [JsonIgnore]
        public List<string> StringValues { get; set; }

        public string Subtype { get; set; }

        public string Value { get; set; }
    }

    [Serializable]
    public class Intent
    {
        [JsonProperty(PropertyName = "intent")]
        public string Name { get; set; }

        /// <summary>
        /// Nullable, so an absent score stays null instead of 0.
        /// </summary>
        public double? Score { get; set; }
    }

    [Serializable]
    public class ResponseMapping
    {
        public string Intent { get; set; }

        public IEnumerable<Entity> Entities { get; set; }

        public CognitiveDrivenResponse Response { get; set; }

        public DateTime? CachedAt { get; set; }
    }

    [Serializable]
    public class ResponseMappingResult
    {
        /// <summary>
        /// The key "map" binds to Responses.
        /// </summary>
        [JsonProperty(PropertyName = "map")]
        public IEnumerable<ResponseMapping> Responses { get; set; }
    }
}
