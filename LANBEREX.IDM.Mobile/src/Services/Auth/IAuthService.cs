/*
 * Authentication and sync contract: local storage setup, starting a sync session, email login and
 * verification, password reset, cached token access, session revocation and logout.
 */
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.Auth
{
    public interface IAuthService
    {
        Task<bool> InitLocalStorage();

        /// <summary>
        /// Both flags default to false and can force a new or a refreshed session; the result can
        /// then be passed to ShowLoginError.
        /// </summary>
        Task<StartSyncResult> StartSync(bool forceNewSession = false, bool forceRefreshSession = false);

        Task<bool> ShowLoginError(StartSyncResult startSyncResult);

        Task<AuthServiceResult> EnforceAuthenticationWithEmail(AuthServiceConfig config);

        Task<AuthServiceResult> AuthenticationWithEmail(AuthServiceConfig config);

        Task<bool> ResetPassword();

        Task<bool> IsEmailVerified();

        Task<bool> ResedEmailVerification();

        Task RevokeSession(bool stopAnalytics, bool revokeSGSession);

        Task<AuthToken> GetCachedAuthToken();

        Task<bool> HasCompletedInitialSyncOnce();

        Task<bool> IsSyncGatewayTokenExpired();

        Task<IdmUser.EmailVerificationStatus> RefreshUserEmailVerificationStatus();

        Task RevokeSyncGatewaySession();

        Task Logout();
    }
}
