/*
 * Obsolete JSON-mapped records of a sync session and of a cookie built from it. The second
 * SyncSessionCookie constructor copies the session id and expiration, adds the lookup id and the
 * anonymous flag, and sets the cookie name to a fixed constant. Both types decide expiry by
 * comparing their stored time in UTC with the current UTC time.
 */
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Auth
{
	[Obsolete("Use SyncSession from LANBEREX.Common.Mobile instead")]
	public class SyncSession
	{
		[JsonProperty(PropertyName = "id")]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "username")]
		public string Username { get; set; }

		[JsonProperty(PropertyName = "expiration")]
		public DateTimeOffset Expiration { get; set; }

		/// <summary>
		/// Ttl is only carried as read from JSON; IsExpired ignores it and uses Expiration alone.
		/// </summary>
		[JsonProperty(PropertyName = "ttl")]
		public long Ttl { get; set; }

		public bool IsExpired()
		{
			// An expiration equal to now counts as expired, and an unset DateTimeOffset is its
			// minimum value, so a missing expiration reads as expired.
			return this.Expiration.UtcDateTime <= DateTimeOffset.UtcNow;
		}
	}

	[Obsolete("Use SyncSessionCookie from LANBEREX.Common.Mobile instead")]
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
			return this.Expires.UtcDateTime <= DateTimeOffset.UtcNow;
		}

		public SyncSessionCookie()
		{

		}

		public SyncSessionCookie(SyncSession syncSession, bool isAnonymous, string userLookupId)
		{
			this.CookieName = SyncGatewaySessionName;
			this.Expires = syncSession.Expiration;
			this.UserLookupId = userLookupId;
			this.IsAnonymous = isAnonymous;
			this.SessionId = syncSession.Id;
		}
	}
}
