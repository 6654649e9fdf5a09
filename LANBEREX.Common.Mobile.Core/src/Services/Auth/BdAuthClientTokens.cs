/*
 * Defines constant key strings whose names match values that AuthToken carries, such as email
 * verification, remember-me, email opt-in, email domain, nickname, roles, support identifier and
 * sync session.
 */
namespace LANBEREX.Common.Mobile.Core.Services.Auth
{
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
}
