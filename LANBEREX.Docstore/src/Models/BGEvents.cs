using LANBEREX.Docstore.Fhir;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// A user's blood glucose readings of one month, with ids of the form "bge..userId..yyyy-MM".
    /// Readings are kept per source device id ("" for readings without a source).
    /// </summary>
    public class BGEvents : DocBaseModel
    {
        public const string IdPrefix = "bge";

        public static string CreateId(IdmUser user, int month, int year)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return $"{IdPrefix}{IdSeparator}{user.Id}{IdSeparator}{year:0000}-{month:00}";
        }

        public BGEvents()
        {
        }

        public BGEvents(IdmUser user, int month, int year)
        {
            Id = CreateId(user, month, year);
            SubjectId = user.Id;
            Month = month;
            Year = year;
        }

        [JsonProperty(PropertyName = "month")]
        public int Month { get; set; }

        [JsonProperty(PropertyName = "year")]
        public int Year { get; set; }

        [JsonProperty(PropertyName = "readings")]
        public Dictionary<string, List<Reading>> Readings { get; set; } = new Dictionary<string, List<Reading>>();

        /// <summary>
        /// The time of the latest reading of the month; null when the month has none.
        /// </summary>
        [JsonIgnore]
        public DateTimeOffset? TimeStamp => Readings.Values.SelectMany(r => r).Select(r => (DateTimeOffset?)r.TimeStamp).Max();

        /// <summary>
        /// Adds the entries under the source's id, replacing a reading with the same id. An entry
        /// without an id gets a new one. Returns whether anything changed.
        /// </summary>
        public bool Log(List<BloodGlucoseLogEntry> entries, FhirEventDevice source)
        {
            var changed = false;
            var sourceId = source?.Id ?? "";
            foreach (var entry in entries ?? new List<BloodGlucoseLogEntry>())
            {
                if (entry?.Quantity == null)
                {
                    continue;
                }
                entry.Id = entry.Id ?? Guid.NewGuid().ToString();
                var reading = new Reading { Id = entry.Id, TimeStamp = entry.DateTime, Quantity = entry.Quantity };
                var old = Readings.Values.SelectMany(r => r).FirstOrDefault(r => r.Id == reading.Id);
                if (old != null && old.TimeStamp == reading.TimeStamp && old.Quantity == reading.Quantity)
                {
                    continue;
                }
                Remove(reading.Id);
                if (!Readings.ContainsKey(sourceId))
                {
                    Readings[sourceId] = new List<Reading>();
                }
                Readings[sourceId].Add(reading);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Every reading of the month, in the given unit.
        /// </summary>
        public IEnumerable<BloodGlucoseLogEntry> GetAll(UnitOfMeasure unit)
        {
            return Readings.Values.SelectMany(r => r).Select(r => r.ToEntry(unit)).ToList();
        }

        /// <summary>
        /// The readings of one source device, in the given unit.
        /// </summary>
        public IEnumerable<BloodGlucoseLogEntry> Get(string sourceId, UnitOfMeasure unit)
        {
            return Readings.TryGetValue(sourceId ?? "", out var readings) ? readings.Select(r => r.ToEntry(unit)).ToList() : new List<BloodGlucoseLogEntry>();
        }

        /// <summary>
        /// Removes the reading with this id; returns whether there was one.
        /// </summary>
        public bool Remove(string id)
        {
            return Readings.Values.Sum(r => r.RemoveAll(x => x.Id == id)) > 0;
        }

        /// <summary>
        /// A stored reading, in the unit it was logged in.
        /// </summary>
        public class Reading
        {
            [JsonProperty(PropertyName = "id")]
            public string Id { get; set; }

            [JsonProperty(PropertyName = "timeStamp")]
            public DateTimeOffset TimeStamp { get; set; }

            [JsonProperty(PropertyName = "quantity")]
            public BDQuantity Quantity { get; set; }

            public BloodGlucoseLogEntry ToEntry(UnitOfMeasure unit)
            {
                return new BloodGlucoseLogEntry { Id = Id, DateTime = TimeStamp, Quantity = unit == null ? Quantity : Quantity.ConvertTo(unit) ?? Quantity };
            }
        }
    }
}
