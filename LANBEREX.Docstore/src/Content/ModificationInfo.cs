/*
 * Records when content changed and whether the UI may need refreshing; CyrEvent is kept out of
 * JSON.
 */
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Content
{
    public class ModificationInfo
    {
        public DateTimeOffset? ModificationTime{ get; set; }
        public bool ProbablyRefreshUI { get; set; }

        [JsonIgnore]
        public object CyrEvent { get; set; }
    }
}
