/*
 * Describes a sync gateway session cookie as JSON: name, expiry, session id, user lookup id and
 * anonymous flag. It can be built from a SyncSession, copying its id and expiration, and it
 * reports expiry against the current UTC clock.
 */
using System;
using Newtonsoft.Json;

namespace LANBEREX.Common.Mobile.Core.Services.Auth
{
    public class SyncSessionCookie
    {
        private const string SyncGatewaySessionName = "SyncGatewaySession";

        [JsonProperty(PropertyName = "cookie_name")]
        public string CookieName { get; set; }

        [JsonProperty(PropertyName = "expires")]
        public DateTimeOffset Expires { get; set; }

        [JsonProperty(PropertyName = "session_id")]
        public string SessionId { get; set; }

        [JsonProperty(PropertyName = "userlookup_id")]
        public string UserLookupId { get; set; }

        [JsonProperty(PropertyName = "is_anon")]
        public bool IsAnonymous { get; set; }

        public bool IsExpired()
        {
            return Expires.UtcDateTime <= DateTimeOffset.UtcNow;
        }

        /// <summary>
        /// Newtonsoft.Json can use this parameterless constructor when deserializing; properties
        /// missing from the JSON keep their defaults.
        /// </summary>
        public SyncSessionCookie()
        {
        }
        public SyncSessionCookie(SyncSession syncSession, bool isAnonymous, string userLookupId)
        {
            // The cookie name is always the fixed SyncGatewaySession value; a null syncSession
            // throws NullReferenceException when its fields are read.
            CookieName = SyncGatewaySessionName;
            Expires = syncSession.Expiration;
            UserLookupId = userLookupId;
            IsAnonymous = isAnonymous;
            SessionId = syncSession.Id;
        }

    }
}
