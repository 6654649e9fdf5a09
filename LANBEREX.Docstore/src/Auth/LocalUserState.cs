/*
 * Holds claim-name string constants for authentication tokens in an obsolete class, and defines
 * DocstoreAuth, a JSON-mapped record of a client's id token, locale, lookup id, resolved country
 * code, support identifier and audience.
 */
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Auth
{
	/// <summary>
	/// Any use of this type raises an Obsolete warning that names the replacement type.
	/// </summary>
	[Obsolete("Use BdAuthClientTokens from LANBEREX.Common.Mobile instead")]
	public class BdAuthClientTokens
	{
		public const string EmailVerified = "email_verified";
		public const string RememberMe = "rememberme";
		public const string EmailOptIn = "emailoptin";
		public const string EmailDomain = "email_domain";
		public const string NickName = "nickname";
		public const string Roles = "roles";
		public const string SupportIdentifier = "supportidentifier";
		public const string SyncSession = "syncsession";
	}

	public class DocstoreAuth
	{
		/// <summary>
		/// ClientVersionString is a public const, so it serves as the JsonProperty name and also
		/// lets other code use the same key; changing it changes the serialized field name.
		/// </summary>
		public const string ClientVersionString = "client_version";
		[JsonProperty(PropertyName = ClientVersionString)]
		public string ClientVersion { get; set; }

		[JsonProperty(PropertyName = "idToken")]
		public string IdToken { get; set; }

		[JsonProperty(PropertyName = "locale")]
		public string Locale { get; set; }

		[JsonProperty(PropertyName = "userlookup_id")]
		public string UserLookupId { get; set; }

		[JsonProperty(PropertyName = "lgbResolvedCountryCode")]
		public string LgbResolvedCountryCode { get; set; }

		[JsonProperty(PropertyName = "supportIdentifier")]
		public string SupportIdentifier { get; set; }

		[JsonProperty(PropertyName = "audience")]
		public string Audience { get; set; }
	}

}
