/*
 * Auth error codes, each paired through its Description attribute with text that
 * EnumExtensions.GetEnumDescriptionValue returns for the member.
 */
using System.ComponentModel;

namespace LANBEREX.Common.Mobile.Core.Services.Auth.Logging
{
    /// <summary>
    /// Contains all errorCodes that this Namespace uses.
    /// </summary>
    public static class Errors
    {
        /// <summary>
        /// Auth related errors
        /// </summary>
        public enum Auth
        {

            /// <summary>
            /// The descriptions are the logged messages; the members are the error codes used by
            /// the auth service.
            /// </summary>
            [Description("Error deserializing the cached AuthToken")]
            DeserializeAuthTokenFailure,
            /// <summary>
            /// Members carry no explicit values, so each takes the next number in declaration
            /// order: DeserializeAuthTokenFailure is 0 and this one is 1, and inserting a member
            /// shifts every later number.
            /// </summary>
            [Description("Error getting existing locale from Auth0 Metadata")]
            DeserializeAuthTokenLocaleFailure,
            [Description("Failure parsing json in auth jwt")]
            DeserializeJWTFailure,
            [Description("Error during AuthenticationService login")]
            LoginFailure,
            [Description("Error during AuthenticationService logout")]
            LogoutFailure,
            [Description("Invalid access/refresh token")]
            ForbiddenFailure,
            /// <summary>
            /// Counting on from 0, this code is 6 and RefreshTokenFailed, two members down, is 8;
            /// names this close are told apart only by value and description.
            /// </summary>
            [Description("Error during AuthenticationService refreshToken")]
            RefreshTokenFailure,
            [Description("Refresh token refused by the authority")]
            RefreshTokenForbidden,
            [Description("Refresh token request failed")]
            RefreshTokenFailed,
            [Description("Malformed access token")]
            MalformedAccessToken,
            [Description("Failure parsing a json value of the id token")]
            IdJwt2TryParseJsonValue,
            [Description("Failure clearing the stored token")]
            TokenClearFailed,
            [Description("Authentication failed")]
            AuthenticationFailed,
            [Description("Authentication error")]
            AuthenticationGenericError,
            /// <summary>
            /// Unknown comes last, as 14, so it is the highest value; a member added after it would
            /// take 15.
            /// </summary>
            [Description("Unknown authentication error")]
            Unknown,

        }
        
    }

}
