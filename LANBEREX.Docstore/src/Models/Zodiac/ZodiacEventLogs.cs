/*
 * Stored document holding system parameter event logs and IDD event logs. The parameterless
 * constructor creates only the IDD list. The timestamp constructor also creates the system
 * parameters list and sets CreatedOn and the Id.
 */
using LANBEREX.Docstore.Models.Zodiac.EventLogs;
using Hl7.Fhir.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Models.Zodiac
{
    public class ZodiacEventLogs : DocBaseModel
    {
        public const string IdPrefix = "zel";

        public List<SystemParametersEventLog> SystemParametersEventLogs { get; set; }
        public List<IDDEventLog> IDDEventLogs { get; set; }

        public ZodiacEventLogs() : base()
        {
            IDDEventLogs = new List<IDDEventLog>();
        }

        /// <summary>
        /// Instantiates a new ZodiacEventLogs from a timestamp.
        /// </summary>
        public ZodiacEventLogs(DateTimeOffset timestamp) : this()
        {
            // The "s" format gives the sortable local date-time without an offset, and "zz"
            // appends the signed offset hours, so two documents created in the same second differ
            // only by their GUID.
            this.Id = $"{IdPrefix}{IdSeparator}{timestamp:s}{timestamp:zz}{IdSeparator}{Guid.NewGuid()}";
            this.CreatedOn = timestamp;
            SystemParametersEventLogs = new List<SystemParametersEventLog>();
        }
    }
}
