using System.Collections.Generic;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.Common.Mobile.Core.Services.Auth
{
	/// <summary>
	/// Oidc Authentication service to handle user authentication
	/// </summary>
	/// <seealso cref="LANBEREX.Common.Auth.Service.SharedAuthenticationService" />
	public interface IAuthenticationService
	{
		/// <summary>
		/// The token is read and written directly; ClearToken clears it together with the given
		/// secure storage.
		/// </summary>
		AuthToken AuthToken { get; set; }

		/// <summary>
		/// Login with the specified browser.
		/// </summary>
		/// <param name="browser">Browser.</param>
		Task<AuthToken> Login(IBrowser browser, FeatureFlag.IFeatureFlagService appConfig, Dictionary<string,string> extras, IList<string> scope);

		/// <summary>
		/// Refreshes the token.
		/// </summary>
		/// <returns>The token.</returns>
		Task<AuthToken> RefreshToken(string token, OidcClientOptions clientOptions, ClientOptions oidcClientOptions, Dictionary<string,string> extras);

		/// <summary>
		/// The storage is passed in so that the persisted token is removed as well as this
		/// property.
		/// </summary>
		void ClearToken(ISecureStorageService service);
	}
}
