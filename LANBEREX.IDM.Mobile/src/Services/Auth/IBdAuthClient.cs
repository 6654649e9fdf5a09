/*
 * Auth client contract: login, sign-up and reset screens that each yield an AuthToken, cached or
 * stored token reads, a database key for each user lookup id, and token caching that can also
 * persist to the key store.
 */
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.Auth;

namespace LANBEREX.IDM.Mobile.Services.Auth
{
    public interface IBdAuthClient
    {
        Task<AuthToken> ShowLogin(bool doForceLoginPage, bool forceRefreshSession = false);

        Task<AuthToken> ShowSignUp();

        Task<AuthToken> ShowReset();

        Task<AuthToken> GetCachedAuthToken(bool forceRefresh = false);

        Task<AuthToken> GetStoredAuthToken();

        Task<string> GetDbEncryptionKey(string userLookUpId);

        Task SetCachedAuthToken(AuthToken authToken, bool persistToKeyStore);
    }
}
