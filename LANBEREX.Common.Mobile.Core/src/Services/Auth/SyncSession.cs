/*
 * Maps a sync session JSON object with id, username, expiration and ttl, and reports whether it
 * has expired by the current UTC clock.
 */
using System;
using Newtonsoft.Json;

namespace LANBEREX.Common.Mobile.Core.Services.Auth
{
    public class SyncSession
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "username")]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "expiration")]
        public DateTimeOffset Expiration { get; set; }

        [JsonProperty(PropertyName = "ttl")]
        public long Ttl { get; set; }

        public bool IsExpired()
        {
            // The session counts as expired at its expiration instant itself, not only after it.
            return Expiration.UtcDateTime <= DateTimeOffset.UtcNow;
        }
    }
}
