/*
 * Holds a user's access and ID tokens with their expiry, profile flags, roles and sync session
 * cookie. The static IsValid check decides whether such a token can still be used.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Auth;

namespace LANBEREX.IDM.Mobile.Services.Auth
{
    public class AuthToken
    {
        /// <summary>
        /// Gives false for a null token or a null AccessToken or IdToken. Expiration must also be
        /// strictly later than currentTime, so a token expiring at exactly currentTime is already
        /// invalid.
        /// </summary>
        public static bool IsValid(AuthToken token, DateTimeOffset currentTime)
        {
            return token?.AccessToken != null && token?.IdToken != null && token.Expiration > currentTime;
        }

        public string AccessToken { get; set; }
        public string IdToken { get; set; }
        public bool? IsEmailVerified { get; set; }
        public bool? IsRememberMeEnabled { get; set; }
        public bool? IsEmailOptInEnabled { get; set; }
        public List<string> Roles { get; set; }
        public string EmailDomain { get; set; }
        public DateTimeOffset Expiration { get; set; }
        public string UserNickname { get; set; }
        public string EncryptionKey { get; set; }
        public string SupportIdentifier { get; set; }
        public string auth0UsermetaLocale { get; set; }
        public SyncSessionCookie SessionCookie { get; set; }
        public bool ShowToCPage { get; set; }
    }
}
