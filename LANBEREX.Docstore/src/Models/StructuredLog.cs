using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// This object will end up being serialized into JSON, and stored on the docstore.
    /// The object can be a root JSON fragment. Most properties are commented to show
    /// their corresponding JSON.
    /// </summary>
    public class StructuredLog : DocBaseModel
    {
        public const string IdPrefix = "log";

        //this is the collection of entries.
        [JsonProperty]
        public List<StructuredLogEntry> Entries { get; set; } = null;

        //The list of entries will be trimmed to below this entry count.
        //If MaxEntries is set to 500, then the actual list will be cut at 500 entries.
        [JsonProperty]
        public int MaxEntries { get; set; } = 500;

        [JsonIgnore] 
        private readonly object mylock = new object();

        public StructuredLog()
        {
        }

        public StructuredLog(IdmUser user, string deviceId)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            this.Id = CreateId(user, deviceId);
            this.SubjectId = user.Id;
            Entries = new List<StructuredLogEntry>();
        }

        /// <summary>
        /// Creates the id on a log object that is stored in the docstore. Normally these objects are
        /// sent to Datalake, and the last UI in the pipeline, or serverside, will fetch these docs
        /// with the purpose of showing them to the user. Only unsent logs are stores, and they are
        /// stored in a queue, which will have old content removed to stay below a maximum size.
        /// </summary>
        /// <param name="user">The user that will own the structured logs.</param>
        /// <param name="deviceId">The device id, as reported by the user's device (iPhone, Android)</param>
        /// <returns></returns>
        public static string CreateId(IdmUser user, string deviceId)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            // Without a device id a random one is used, so each such log gets its own document
            // instead of sharing one per device.
            return "log.." + user.Id + IdSeparator + (deviceId ?? Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Adds an entry into the structured log. Upon entry, if the entry count exceeds <see cref="MaxEntries"/>, then the entry count is
        /// reduced to that maximum, by removing the oldest entries.
        /// </summary>
        /// <param name="entry">A log entry to put into the structured log.</param>
        public void AddEntry(StructuredLogEntry entry)
        {
            lock (mylock)
            {
                if (Entries == null)
                {
                    Entries = new List<StructuredLogEntry>();
                }

                Entries.Add(entry);
                // With 500 as the maximum and 503 entries, the first 3 are removed, since new
                // entries are appended at the end.
                if (Entries.Count > MaxEntries)
                {
                    //remove entries from the 0 position on, the oldest entries are at 0.
                    Entries.RemoveRange(0, Entries.Count - MaxEntries);
                }
            }
        }
    }
}
