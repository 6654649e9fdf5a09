/*
 * Event data for a batch of repository changes, with an external flag, a source string and the
 * latest pull and push errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Mobile
{
    public class RepoChangedEventArgs : EventArgs
    {
        public List<RepoChange> Changes { get; set; }

        public Boolean IsExternal { get; set; }

        public String Source { get; set; }

        public IEnumerable<Exception> LastPullErrors { get; set; }

        public IEnumerable<Exception> LastPushErrors { get; set; }

        /// <summary>
        /// Serializes the public properties, including the nested change list, as JSON.
        /// </summary>
        public override String ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
