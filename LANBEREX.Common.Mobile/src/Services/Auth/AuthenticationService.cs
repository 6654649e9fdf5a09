/*
 * Runs an OpenID Connect login through a caller-supplied browser, refreshes tokens, and turns raw
 * token strings into an AuthToken by decoding JWT claims. Login reads the client settings from the
 * feature-flag service on every call, builds OIDC options into the _clientOptions and _options
 * fields, and stores the outcome in AuthToken. ClearToken removes the stored token under the key
 * given to the constructor and nulls AuthToken only when removal succeeds. The public RefreshToken
 * takes its options as arguments instead of the fields and does not update AuthToken. ParseTokens
 * is static and shared by both paths to read custom id-token claims and the access-token expiry.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.Common.Mobile.Core.Services.Auth.Exceptions;
using LANBEREX.Common.Mobile.Core.Services.Auth.Logging;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using ClientOptions = LANBEREX.Common.Mobile.Core.Services.Auth.ClientOptions;
using IFeatureFlagService = LANBEREX.Common.Mobile.Core.Services.FeatureFlag.IFeatureFlagService;

namespace LANBEREX.Common.Mobile.Services.Auth
{
  public class AuthenticationService : IAuthenticationService
  {
    /// <summary>
    /// Secure-storage key for the token; ClearToken refuses to run when it is null or empty.
    /// </summary>
    private readonly string _authTokenKey;
    /// <summary>
    /// Replaced on every Login call together with _options.
    /// </summary>
    private ClientOptions _clientOptions;
    private OidcClientOptions _options;
    /// <summary>
    /// After Login this may hold an error token with IsError set, or null when the result lacked an
    /// access or identity token.
    /// </summary>
    public AuthToken AuthToken { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AuthenticationService"/> class.
    /// </summary>
    /// <param name="authTokenKey">The authentication token key.
    /// </param>
    public AuthenticationService(string authTokenKey)
    {
      _authTokenKey = authTokenKey;
    }

    /// <summary>
    /// extras must be non-null because they are iterated without a check; a null browser or scope
    /// list makes GetOidcClientOptions throw ArgumentNullException before any browser is shown.
    /// </summary>
    public async Task<AuthToken> Login(IBrowser browser, IFeatureFlagService appConfig, Dictionary<string, string> extras, IList<string> scope)
    {
      _clientOptions = GetClientOptions(appConfig);
      _options = GetOidcClientOptions(_clientOptions, browser, scope);
      OidcClient client = new OidcClient(_options);
      LoginRequest loginRequest = new LoginRequest();

      // extra + required parameters
      foreach (var param in extras)
      {
        // These go on the front-channel authorize request, not the token request.
        loginRequest.FrontChannelExtraParameters.Add(param.Key, param.Value);
      }

      try
      {
        var loginResult = await client.LoginAsync(loginRequest);
        // A failed login does not throw here; it produces an AuthToken carrying the error text.
        AuthToken = ProcessLoginResult(loginResult, _clientOptions);
      }
      catch (Exception)
      {
        throw;
      }

      return AuthToken;
    }

    /// <summary>
    /// Throws ArgumentException for a missing key, ArgumentNullException for a null service, and
    /// AuthenticationException with TokenClearFailed when Remove returns false, in which case
    /// AuthToken keeps its value.
    /// </summary>
    public virtual void ClearToken(ISecureStorageService service)
    {
      if (String.IsNullOrEmpty(_authTokenKey))
      {
        throw new ArgumentException("_authTokenKey must be set when initializing AuthenticationService", nameof(_authTokenKey));
      }
      if (service == null)
      {
        throw new ArgumentNullException(nameof(service));
      }

      if (service.Remove(_authTokenKey))
      {
        this.AuthToken = null;
      }
      else
      {
        throw new AuthenticationException
        {
          InnerType = Errors.Auth.TokenClearFailed
        };
      }
    }

    /// <summary>
    /// Null or empty extras send no extra body parameters. With ConfigureAwait(false) the code
    /// after the await may run off the calling thread.
    /// </summary>
    private async Task<RefreshTokenResult> RefreshToken(OidcClientOptions options, string refreshToken, Dictionary<string, string> extras)
    {
      OidcClient client = new OidcClient(options);
      Parameters body = new Parameters();

      if (extras != null && extras.Count > 0)
      {
        foreach (var param in extras)
        {
          body.Add(param.Key, param.Value);
        }
      }
      var result = await client.RefreshTokenAsync(refreshToken, body).ConfigureAwait(false);
      if (result.IsError)
      {
        // Only the exact text "Forbidden" maps to RefreshTokenForbidden; every other error maps to
        // RefreshTokenFailed.
        if (result.Error == "Forbidden")
        {
          throw new Core.Services.Auth.Exceptions.AuthenticationException { InnerType = Errors.Auth.RefreshTokenForbidden };
        }

        throw new Core.Services.Auth.Exceptions.AuthenticationException { InnerType = Errors.Auth.RefreshTokenFailed };
      }
      return result;
    }

    /// <summary>
    /// An empty token fails before any network call. The returned AuthToken includes the refresh
    /// token from the response, which callers must store themselves.
    /// </summary>
    public async Task<AuthToken> RefreshToken(string token, OidcClientOptions options, ClientOptions clientOptions, Dictionary<string, string> extras)
    {
      if (String.IsNullOrEmpty(token))
      {
        throw new ArgumentException("token needs to be populated", nameof(token));
      }

      try
      {
        // Gets the refresh token result
        RefreshTokenResult result = await RefreshToken(options, token, extras);

        // Parses the result tokens
        return ParseTokens(result.AccessToken, result.IdentityToken, clientOptions, result.RefreshToken);
      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Gets the oidc client options.
    /// </summary>
    /// <param name="clientOptions">The client options.</param>
    /// <param name="browser">Identity model oidcclient browser</param>
    /// <param name="scopeParams">Optional parameter for scopes.</param>
    /// <returns>
    /// The OIDC client options
    /// </returns>
    private OidcClientOptions GetOidcClientOptions(ClientOptions clientOptions, IBrowser browser, IList<string> scopeParams)
    {
      if (scopeParams == null)
      {
        throw new ArgumentNullException(nameof(scopeParams));
      }

      if (browser is null)
      {
        throw new ArgumentNullException(nameof(browser));
      }

      // Scopes are space-separated, e.g. ["openid", "profile"] becomes "openid profile".
      string scopes = String.Join(" ", scopeParams);

      return new OidcClientOptions
      {
        Authority = clientOptions.AuthorityURL,
        ClientId = clientOptions.AuthClientId,
        Scope = scopes,
        RedirectUri = clientOptions.AuthCallbackURL,
        Browser = browser,
        Policy = new Policy { RequireAccessTokenHash = false }
      };
    }

    private ClientOptions GetClientOptions(IFeatureFlagService appConfig)
    {
      // Client settings come from the JSON under this fixed flag key.
      return appConfig.GetJson<ClientOptions>("appconfiguration-client-auth-options");
    }

    /// <summary>
    /// Processes the result from Login.
    /// </summary>
    /// <param name="loginResult">The login result.</param>
    /// <param name="clientOptions">The client options.</param>
    /// <returns>
    /// A Auth Token
    /// </returns>
    private static AuthToken ProcessLoginResult(LoginResult loginResult, ClientOptions clientOptions)
    {
      // An error result yields an error token with no tokens. A successful result with both tokens
      // yields parsed tokens plus locale. Anything else yields null.
      if (loginResult.IsError)
      {
        return new AuthToken()
        {
          IsError = true,
          ErrorMessage = loginResult.Error,
          ErrorDescription = loginResult.ErrorDescription
        };
      }

      //if identity result, and access tokens are valid
      if (loginResult != null && !loginResult.IsError && loginResult.AccessToken != null && loginResult.IdentityToken != null)
      {
        string locale = null;
        // The first claim whose type contains "usermetadata" is read as a JSON object, e.g.
        // {"locale":"de-DE"} gives "de-DE". If the "locale" field is missing the locale is null.
        // Invalid JSON is caught and also gives null, so the login still succeeds.
        try
        {
          //Get Locale From Claims
          locale = loginResult.User.Claims
          .Where(claim => claim.Type.Contains("usermetadata"))
          .FirstOrDefault()?.Value;

          if (locale != null)
          {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(locale);
            if (dict != null && dict.ContainsKey("locale"))
            {
              locale = dict["locale"];
            }
            else
            {
              locale = null;
            }
          }
        }
        catch (Exception ex)
        {
          //Locale from claims shouldn't throw an error because of access token validation
          locale = null;
        }

        // ParseTokens does not read the locale, so it is attached afterwards.
        AuthToken token = ParseTokens(loginResult.AccessToken, loginResult.IdentityToken, clientOptions, loginResult.RefreshToken);
        token.Auth0UserMetaLocale = locale;

        return token;
      }

      return null;
    }

    /// <summary>
    /// Parses the access and identity token for information we'd like
    /// </summary>
    /// <param name="accessToken">The access token.</param>
    /// <param name="idToken">The identity token.</param>
    /// <param name="clientConfig">The client config.</param>
    /// <param name="refreshToken">The refresh token.</param>
    public static AuthToken ParseTokens(string accessToken, string idToken, ClientOptions clientConfig, string refreshToken = null)
    {
      // The raw strings are always copied. Claims are read only when a string decodes as a JWT,
      // otherwise the claim fields stay unset.
      AuthToken authToken = new AuthToken
      {
        IdToken = idToken,
        AccessToken = accessToken,
        RefreshToken = refreshToken
      };

      // Id token
      var idhandler = new JwtSecurityTokenHandler();
      // CanReadToken is false for null, empty or non-JWT text, which skips the whole block.
      if (idhandler.CanReadToken(authToken?.IdToken))
      {
        JwtSecurityToken idJwt = idhandler.ReadJwtToken(authToken.IdToken);
        bool? tmpVerified;
        // Accepts "true"/"True"/"false"; any other value leaves IsEmailVerified unset.
        if (TryParseBoolValue(idJwt, "email_verified", out tmpVerified))
        {
          authToken.IsEmailVerified = tmpVerified;
        }

        // Parse the custom claims from IdToken
        string authPropertyBase = clientConfig.AuthIdTokenPropertyBase;
        bool? tmpRememberMe;
        // Custom claim names are the configured prefix plus a suffix, e.g. prefix "ns_" reads
        // "ns_rememberme". clientConfig must therefore be non-null whenever the id token is
        // readable.
        if (TryParseBoolValue(idJwt, $"{authPropertyBase}rememberme", out tmpRememberMe))
        {
          authToken.IsRememberMeEnabled = tmpRememberMe;
        }

        bool? tmpEmailOptIn;
        if (TryParseBoolValue(idJwt, $"{authPropertyBase}emailoptin", out tmpEmailOptIn))
        {
          authToken.IsEmailOptInEnabled = tmpEmailOptIn;
        }

        string tmpEmailDomain;
        if (TryParseStringValue(idJwt, $"{authPropertyBase}email_domain", out tmpEmailDomain))
        {
          authToken.EmailDomain = tmpEmailDomain;
        }

        string tmpNickname;
        if (TryParseStringValue(idJwt, $"{authPropertyBase}nickname", out tmpNickname))
        {
          authToken.UserNickname = tmpNickname;
        }

        List<string> tmpRoles;
        // Expects a JSON string array. Malformed JSON here throws out of ParseTokens, because
        // TryParseJsonValue rethrows.
        if (TryParseJsonValue(idJwt, $"{authPropertyBase}roles", out tmpRoles))
        {
          authToken.Roles = tmpRoles;
        }

        string tmpSupportIdentifier;
        if (TryParseStringValue(idJwt, $"{authPropertyBase}supportidentifier", out tmpSupportIdentifier))
        {
          authToken.SupportIdentifier = tmpSupportIdentifier;
        }

        SyncSessionCookie tmpSessionCookie;
        if (TryParseJsonValue(idJwt, $"{authPropertyBase}syncsession", out tmpSessionCookie))
        {
          authToken.SessionCookie = tmpSessionCookie;
        }
      }

      // Access Token
      var accessHandler = new JwtSecurityTokenHandler();
      if (accessHandler.CanReadToken(authToken?.AccessToken))
      {
        // The exp claim is seconds since the epoch. It is used only when the payload holds it as a
        // long; otherwise Expiration stays unset.
        JwtSecurityToken accessJwt = accessHandler.ReadJwtToken(authToken.AccessToken);

        //check expiration
        if (accessJwt.Payload.TryGetValue("exp", out object tmpExp) && tmpExp is long)
        {
          DateTimeOffset date = ((long)tmpExp).ConvertEpochTime();
          authToken.Expiration = date;
        }
      }

      return authToken;
    }

    /// <summary>
    /// Returns false with default(T) when the key is missing or its value is null. A value that
    /// fails to deserialize is logged and rethrown rather than returning false. The raw value and
    /// key are attached to the exception data for every key except those containing "syncsession".
    /// </summary>
    private static bool TryParseJsonValue<T>(JwtSecurityToken idJwt, string key, out T result)
    {
      // Ensure token has key
      if (idJwt.Payload.TryGetValue(key, out var tmp))
      {
        string value = null;
        try
        {
          if (tmp != null)
          {
            value = tmp.ToString();

            result = JsonConvert.DeserializeObject<T>(value);
            return true;
          }
        }
        catch (Exception ex)
        {
          if (!key.Contains("syncsession"))
          {
            ex.Data.Add("value", value);
            ex.Data.Add("key", key);
          }
          Logger.Error(Errors.Auth.IdJwt2TryParseJsonValue, e: ex);
          throw;
        }
      }
      result = default(T);
      return false;
    }

    /// <summary>
    /// Succeeds only when the value's text parses as a bool, e.g. "false" returns true with result
    /// false, while "yes" returns false with null.
    /// </summary>
    private static bool TryParseBoolValue(JwtSecurityToken idJwt, string key, out bool? result)
    {
      if (idJwt.Payload.TryGetValue(key, out var tmp))
      {
        if (bool.TryParse(tmp?.ToString(), out bool value))
        {
          result = value;
          return true;
        }
      }
      result = null;
      return false;
    }

    /// <summary>
    /// Returns true whenever the key exists, even with a null value. Non-string values come back as
    /// their ToString text.
    /// </summary>
    private static bool TryParseStringValue(JwtSecurityToken idJwt, string key, out string result)
    {
      if (idJwt.Payload.TryGetValue(key, out var value))
      {
        result = value?.ToString();
        return true;
      }
      result = null;
      return false;
    }

  }
}
