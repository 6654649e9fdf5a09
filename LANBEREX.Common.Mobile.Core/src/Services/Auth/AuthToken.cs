/*
 * Holds one authentication token set: access, refresh and id tokens, user claims such as roles and
 * email flags, a sync session cookie, error details and an encryption key. Static helpers check
 * the access token or session cookie against a caller-supplied timestamp, and decide from the last
 * fetch time whether a periodic call is due.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LANBEREX.Common.Mobile.Core.Services.Auth
{
    public class AuthToken
    {
        #region Public Properties

        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string IdToken { get; set; }
        public bool? IsEmailVerified { get; set; }
        public bool? IsRememberMeEnabled { get; set; }
        public bool? IsEmailOptInEnabled { get; set; }
        public List<string> Roles { get; set; }
        public string EmailDomain { get; set; }
        public DateTimeOffset Expiration { get; set; }
        public string UserNickname { get; set; }
        public string SupportIdentifier { get; set; }
        public string Auth0UserMetaLocale { get; set; }
        public SyncSessionCookie SessionCookie { get; set; }
        public bool IsError { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorDescription { get; set; }
        public string EncryptionKey { get; set; }
        public string auth0UsermetaLocale { get; set; }

        #endregion

        #region Public Static Methods

        public static bool IsAccessTokenValid(AuthToken token, DateTimeOffset timestamp)
        {
            // A null token or a blank access token is invalid, and so is an Expiration equal to
            // the timestamp; it must be strictly later.
            if (token == null
                || string.IsNullOrWhiteSpace(token.AccessToken)
                || token.Expiration <= timestamp)
            {
                return false;
            }

            return true;
        }

        public static bool IsSessionCookieValid(AuthToken token, DateTimeOffset timestamp)
        {
            // Valid only with a cookie whose session id is non-blank and whose Expires is strictly
            // after timestamp; a null token or cookie returns false without throwing.
            if (token == null
                || token.SessionCookie == null
                || string.IsNullOrWhiteSpace(token.SessionCookie.SessionId)
                || token.SessionCookie.Expires <= timestamp)
            {
                return false;
            }

            return true;
        }

        public static bool IsPeriodicSGCallRequired(DateTimeOffset syncGatewayTokenLastFetchedTime, int periodicInterval, DateTimeOffset currentDateTime)
        {
            //If periodicInterval is 0 then it is assumed that periodic SG call never required
            if (periodicInterval == 0)
                return false;

            // Compares fractional elapsed seconds strictly: with periodicInterval 300, a gap of
            // exactly 300 seconds returns false and 300.5 seconds returns true.
            return ((currentDateTime - syncGatewayTokenLastFetchedTime).TotalSeconds > periodicInterval);
        }

        #endregion
    }
}
