using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Property names serialise in camel case, so GroupId becomes "groupId".
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class SurveyResponseEntry
    {
        /// <summary>
        /// Indicates the iterable group in which the question is asked.
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Indicates the question id.
        /// </summary>
        public string QuestionId { get; set; }

        /// <summary>
        /// Indicates the question text.
        /// </summary>
        public string Prompt { get; set; }

        /// <summary>
        /// Indicates the answer text from the user.
        /// </summary>
        public List<string> Answers { get; set; }

        /// <summary>
        /// Any custom metadata associated with the survey entry
        /// This could be additional data that was not defined in the primary model
        /// </summary>
        public Dictionary<string, object> CustomData { get; set; }

        /// <summary>
        /// Instantiate a new instance of the <see cref="SurveyResponseEntry">SurveyResponseEntry</see>.
        /// </summary>
        public SurveyResponseEntry()
        {
            // Starting with empty collections means a new entry never holds null here, and two new
            // entries compare equal.
            CustomData = new Dictionary<string, object>();
            Answers = new List<string>();
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            // A null or a non-entry becomes null here, which the typed overload rejects.
            return Equals(obj as SurveyResponseEntry);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public bool Equals(SurveyResponseEntry obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Ordinal comparison, where two nulls count as equal.
            if (!string.Equals(GroupId, obj.GroupId) ||
                !string.Equals(QuestionId, obj.QuestionId) ||
                !string.Equals(Prompt, obj.Prompt))
            {
                return false;
            }

            // A null list equals only another null list, not an empty one.
            if (Answers == null && obj.Answers != null)
            {
                return false;
            }
            if (Answers != null)
            {
                if (obj.Answers == null)
                {
                    return false;
                }
                // Order and count both matter, so ["a","b"] differs from ["b","a"].
                if (!Answers.SequenceEqual(obj.Answers))
                {
                    return false;
                }
            }

            if (CustomData == null && obj.CustomData != null)
            {
                return false;
            }
            if (CustomData != null)
            {
                if (obj.CustomData == null)
                {
                    return false;
                }
                if (CustomData.Count != obj.CustomData.Count)
                {
                    return false;
                }
                // Every key of this instance must exist in the other entry with an equal value.
                foreach (KeyValuePair<string, object> kv in CustomData)
                {
                    object val = null;
                    // A key that is absent from the other entry differs from one present with a
                    // null value.
                    if (!obj.CustomData.TryGetValue(kv.Key, out val))
                    {
                        return false;
                    }
                    if (kv.Value == null && val == null)
                    {
                        continue;
                    }
                    if (kv.Value == null)
                    {
                        return false;
                    }
                    if (!(kv.Value.Equals(val) || kv.Value == val))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            // Equal entries always share GroupId, so hashing on it alone keeps GetHashCode
            // consistent with Equals, while entries of one group share a hash; a null GroupId
            // hashes to 0.
            return GroupId?.GetHashCode() ?? 0;
        }
    }
}
