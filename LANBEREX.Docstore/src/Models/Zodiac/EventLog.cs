using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Models.Zodiac
{
    /// <summary>
    /// Object for keeping a log of access information for HIPAA compliance
    /// </summary>  
    public class EventLog
    {
        /// <summary>
        /// date and time of access
        /// </summary>
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// WC Serial Number
        /// </summary>
        public string WcSerialNumber { get; set; }

        /// <summary>
        /// IDD Serial Number
        /// </summary>
        public string IddSerialNumber { get; set; }
    }
}
