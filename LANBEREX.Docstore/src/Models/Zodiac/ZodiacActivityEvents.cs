using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Models.Zodiac.Activity;

namespace LANBEREX.Docstore.Models.Zodiac
{
    /// <summary>
    /// Represents the list of activity events 
    /// to be stored on the local device.
    /// 
    /// Note: An event that the instance is subscribed to will hold its ID unless taken off the queue.
    /// </summary>
    public class ZodiacActivityEvents : DocBaseModel
    {
        public const string IdPrefix = "zae";

        /// <summary>
        /// Timestamp the activity queue was saved.
        /// </summary>
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// Collection of activities for the instance.
        /// </summary>
        public List<ActivityEvent> Activities { get; set; }


        public ZodiacActivityEvents() { }

        public ZodiacActivityEvents(DateTimeOffset timestamp)
        {
            // Sortable timestamp plus offset hours, then a GUID, so two queues saved in the same
            // second still get distinct ids.
            Id = $"{IdPrefix}{IdSeparator}{timestamp:s}{timestamp:zz}{IdSeparator}{Guid.NewGuid()}";
            Timestamp = timestamp;
            Activities = new List<ActivityEvent>();
        }

        /// <summary>
        /// Round-trips the queue through JSON with default Newtonsoft settings; a "null" string
        /// returns null.
        /// </summary>
        public static ZodiacActivityEvents GetLocalEvents(string json) => JsonConvert.DeserializeObject<ZodiacActivityEvents>(json);

        public static string SetLocalEvents(ZodiacActivityEvents events) => JsonConvert.SerializeObject(events);
    }
}
