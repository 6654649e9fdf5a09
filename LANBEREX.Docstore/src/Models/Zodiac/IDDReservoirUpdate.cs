using System;

namespace LANBEREX.Docstore.Models.Zodiac
{
    /// <summary>
    /// This object represents a 1 day log of patch wear
    /// </summary>
    public class IDDReservoirUpdate
    {     
        /// <summary>
        /// insulin level at day start
        /// </summary>
        public double ReservoirStart { get; set; }

        /// <summary>
        /// insulin level at day end
        /// </summary>
        public double ReservoirEnd { get; set; }

        /// <summary>
        /// insulin level used in a day
        /// </summary>
        public double ReservoirDifference => ReservoirStart - ReservoirEnd;
        
        /// <summary>
        /// insulin usage since last update based on change in reservoir amount since last update
        /// </summary>
        public double InsulinUsage { get; set; }

        /// <summary>
        /// day/time when the update record was initially created
        /// </summary>
        public DateTimeOffset CreatedTime { get; set; }

        /// <summary>
        /// day/time for when the update ended
        /// </summary>
        public DateTimeOffset UpdateTime { get; set; }

        /// <summary>
        /// Parameterless constructor for deserialization; leaves both times at default.
        /// </summary>
        public IDDReservoirUpdate()
        {
           
        }

        /// <summary>
        /// Update time starts equal to creation time, so a new record spans no time until
        /// UpdateTime is moved on; InsulinUsage stays 0.
        /// </summary>
        public IDDReservoirUpdate(DateTimeOffset createdTime, double reservoirStart, double reservoirEnd)
        {
            ReservoirStart = reservoirStart;
            ReservoirEnd = reservoirEnd;
            CreatedTime = createdTime;
            UpdateTime = createdTime;
        }
    }
}
