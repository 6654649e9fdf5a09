using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Represents one entry in the log. Properties here are decorated to get kept short. 
    /// 
    /// </summary>
    public class StructuredLogEntry
    {
        //The exception that was attached to this log entry. 
        //This value will not be pushed to log, and is for use in memory only.
        public string Exception { get; set; }

        //The Log4Net message content
        [JsonProperty(
            PropertyName ="m",
            NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }
        
        //The date and time of the message event.
        [JsonProperty(
            PropertyName="d",
            NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset When { get; set; }

        //The Log4Net properties that came in as part of this log event.
        [JsonProperty(
            PropertyName ="p",
            NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> Properties { get; set; }
        
        //the Log4Net log level, Information,Trace, and so on.
        [JsonProperty(
            PropertyName ="l",
            NullValueHandling = NullValueHandling.Ignore)]
        public int Level { get; set; }

        /// <summary>
        /// Entry order in the log sets which entries are trimmed first, not the When value.
        /// </summary>
        public StructuredLogEntry()
        {

        }
    }

}
