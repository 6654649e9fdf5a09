/*
 * Describes one changed document by its id and source URL; ToString renders it as JSON with
 * Newtonsoft.
 */
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Mobile
{
    public class RepoChange
    {
        public String DocumentId { get; set; }

        public String SourceUrl { get; set; }

        public override String ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
