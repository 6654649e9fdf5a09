/*
 * Query objects for engagement requests: a day range for logging entries, and a workflow with a
 * question inside it.
 */
using LANBEREX.IDM.Mobile.Serialization;
using Newtonsoft.Json;
using System;

namespace LANBEREX.IDM.Mobile.Queries.Engagement
{
    public class LoggingEntryQuery
    {
        /// <summary>
        /// Both day bounds go through DateTimeConverter when serialized with Json.NET, instead of
        /// the default date format.
        /// </summary>
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime DayBegin { get; set; }
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime DayEnd { get; set; }
    }

    public class WorkflowQuery
    {
        public string WorkflowType { get; set; }
        public long WorkflowId { get; set; }
        public long QuestionId { get; set; }
    }
}
