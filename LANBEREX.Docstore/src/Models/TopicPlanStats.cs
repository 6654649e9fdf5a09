/*
 * Extends lockable content stats with an exit-quiz flag, which Newtonsoft.Json serializes under
 * the key "exitQuizOffered".
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    public class TopicPlanStats : LockableContentStats
    {
        [JsonProperty ("exitQuizOffered")]
        public bool ExitQuizOffered { get; set; }

        public TopicPlanStats ()
        {

        }

        /// <summary>
        /// isLocked defaults to true, so callers must pass false for unlocked content.
        /// </summary>
        public TopicPlanStats (string contentId, bool isLocked = true)
            : base (contentId, isLocked)
        {

        }
    }
}
