/*
 * Runs the sign-in, sign-up and reset flows against an OpenID Connect provider and keeps the
 * resulting AuthToken in memory and in secure storage. The public Show methods all funnel into
 * ShowAuthPage, which first checks connectivity, then may reuse or refresh the cached token, and
 * otherwise opens the interactive login through the authentication service. GetCachedAuthToken,
 * GetStoredAuthToken and SetCachedAuthToken share the _cachedAuthToken field and the authToken
 * storage entry, and ShowAuthPage reads through them. GetDbEncryptionKey separately keeps one
 * per-user database key in secure storage.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.Common.Mobile.Core.Services.Auth.Exceptions;
using LANBEREX.Common.Mobile.Core.Services.Auth.Logging;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Common.Mobile.Core.Utilities;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Newtonsoft.Json;

namespace LANBEREX.IDM.Mobile.Services.Auth
{
    public class BdAuthClient : ServiceBase, IBdAuthClient
    {
        /// <summary>
        /// Static, so every instance shares it. ShowAuthPage clears it when a cached token is found
        /// and sets it when refreshing that token throws an AuthenticationException.
        /// </summary>
        public static bool IsRefreshTokenError = false;

        public const string PAGEVIEWLOGIN = "login";
        public const string PAGEVIEWSIGNUP = "signUp";
        public const string PAGEVIEWRESET = "reset";

        /// <summary>
        /// These properties resolve from IoCRegistry on every access rather than being captured
        /// once.
        /// </summary>
        protected IBrowser Browser => IoCRegistry.Locate<IBrowser>(true, false);
        protected ISecureStorageService SecureStorage => IoCRegistry.Locate<ISecureStorageService>(true, false);
        protected IFontService Fonts => IoCRegistry.Locate<IFontService>(true, false);
        private IAuthenticationService AuthenticationService => IoCRegistry.Locate<IAuthenticationService>(true, false);

        protected const string CacheKeyAuthToken = "authToken";
        protected const string DbEncryptionKey = "dbEncryptionKey";
        protected AuthToken _cachedAuthToken;

        public BdAuthClient(IErrorHandler errorHandler)
            : base(errorHandler)
        {
        }

        /// <summary>
        /// Passing doForceLoginPage as true turns off reuse of the cached token, though
        /// forceRefreshSession still sends the call through the refresh path.
        /// </summary>
        public virtual async Task<AuthToken> ShowLogin(bool doForceLoginPage, bool forceRefreshSession = false)
        {
            // ShowAuthPage is awaited here, so a WebException raised after its first await is
            // also caught.
            try
            {
                IDMDefaults.ShowLogin = true;
                return await ShowAuthPage(PAGEVIEWLOGIN, !doForceLoginPage, forceRefreshSession);
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// Sign-up always skips the cached token and goes straight to the interactive page; on an
        /// offline device it returns null after the alert.
        /// </summary>
        public virtual async Task<AuthToken> ShowSignUp()
        {
            try
            {
                AmplitudeService.SaveAmplitudeEntry("Auth - Open Signup");
                IDMDefaults.ShowLogin = false;
                return await ShowAuthPage(PAGEVIEWSIGNUP, false, false);
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// There is no try block here, so the WebException thrown when offline reaches the caller
        /// when it awaits the returned task.
        /// </summary>
        public virtual Task<AuthToken> ShowReset()
        {
            AnalyticsService.TrackEventInBackground("Auth - Open Reset");
            return ShowAuthPage(PAGEVIEWRESET, false, false);
        }

        // Returns a cached token if available, unless the call being made is
        // for showing sign up or a reset form
        private async Task<AuthToken> ShowAuthPage(String pageDefault, bool checkForCachedToken = true, bool forceRefreshSession = false)
        {
            // When offline, the code awaits a warning alert and then throws WebException, which
            // ShowLogin and ShowSignUp turn into a null result.
            if (!ConnectivityService.IsConnected)
            {
                await Notifier.AlertAsync(new AlertEventArgs
                {
                    Title = BundleResourceManager.Translate("AuthConnectivityAlertTitle"),
                    Message = BundleResourceManager.Translate("AuthConnectivityAlertGenericMessage"),
                    AlertType = AlertEventType.Warning,
                    Buttons = new List<AlertButtonConfig>
                    {
                        new AlertButtonConfig(AlertButtonType.Cancel,
                                              BundleResourceManager.Translate("AuthConnectivityAckButton"),
                                              null)
                    }
                });
                throw new WebException();
            }

            var config = GetClientOptions();
            var options = GetOidcClientOptions(config);

            var oidcClient = new OidcClient(options);
            // These extras go to the refresh call and, once prompt is added later, to the
            // interactive login. firstScreen carries the requested page value: login, signUp or
            // reset.
            var extras = new Dictionary<string, string>
            {
                { "audience", config.AuthAudience },
                { "languageCode", Localize.GetCurrentCultureInfo().Name },
                { "firstScreen", pageDefault },
                { "appVersion", SystemInfoService?.GetApplicationVersion() },
                { "countryCode", ConfigBuilder.SelectedCountry },
                { "appName", SystemInfoService.GetApplicationName() },
                { "fontType", Fonts.GetAuth0FontScale() },
            };

            if (ConfigBuilder.SelectedRegionSelection != null && ConfigBuilder.SelectedRegionSelection.IsFastCI)
                extras.Add("isFastCI", "true");

            if (checkForCachedToken || forceRefreshSession)
            {
                //Get cached authtoken doesn't use autorenew in this flow
                AuthToken authResult = await GetCachedAuthToken();
                if (authResult != null)
                {
                    IsRefreshTokenError = false;
                    // Decision table: a valid cookie with no sync-gateway renewal due and no
                    // forced refresh returns the cached token. Otherwise a non-empty refresh token
                    // triggers a refresh. With no refresh token, control falls through to the
                    // interactive login below.
                    bool IsSessionCookieValid = AuthToken.IsSessionCookieValid(authResult, TimeProvider.CurrentDateTime);
                    try
                    {
                        int syncRefreshIntervalInSeconds = ConfigBuilder.GetAppConfiguration().GetInt("syncgateway-token-refresh-interval");
                        // When no fetch time has been stored, the current time is used as the last
                        // fetch time.
                        DateTimeOffset lastFetchedDateTime = (DateTimeOffset)LocalPreferences.Get("syncGatewayTokenLastFetchedTime", TimeProvider.CurrentDateTime);
                        var DoPeriodicSGTRenewal = AuthToken.IsPeriodicSGCallRequired(lastFetchedDateTime, syncRefreshIntervalInSeconds, TimeProvider.CurrentDateTime);
                        // if the session cookie is valid and there are no issues with syncgateway token fetching frequency then login workflow is loaded 
                        if (IsSessionCookieValid && !DoPeriodicSGTRenewal && !forceRefreshSession)
                        {
                            return authResult;
                        }
                        // if refresh token is present execute normal tokenrefresh call when 
                        // if the cookie is expired.
                        // or syncgatewaytime passed the expiry 
                        else if (!string.IsNullOrEmpty(authResult.RefreshToken) &&
                            (!IsSessionCookieValid || DoPeriodicSGTRenewal || forceRefreshSession))
                        {
                            // A successful refresh returns at once; only an exception thrown by
                            // the refresh can lead on to the interactive login.
                            authResult = await AuthenticationService.RefreshToken(authResult.RefreshToken, options, config, extras);
                            return authResult;
                        }
                    }
                    catch (AuthenticationException authEx)
                    {
                        IsRefreshTokenError = true;
                        // On an expired cookie or a forced refresh, the error is logged and
                        // control falls through to the interactive login; while the cookie is
                        // still valid, the old token is returned.
                        if (!IsSessionCookieValid || forceRefreshSession)
                        {
                            if (authEx.InnerType == Errors.Auth.AuthenticationFailed)
                            {
                                LogError(Errors.Auth.AuthenticationFailed.GetEnumDescriptionValue(), authEx);
                            }
                            else
                            {
                                LogError(Errors.Auth.AuthenticationGenericError.GetEnumDescriptionValue(), authEx);
                            }
                        }
                        else
                        {
                            return authResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(
                                Errors.Auth.Unknown,
                                null,
                                ex);

                        // Any other failure, including a cast failure on the stored fetch time,
                        // also keeps the cached token only while its cookie is valid.
                        if (IsSessionCookieValid)
                        {
                            return authResult;
                        }
                    }
                }
            }

            var flagService = ConfigBuilder.GetAppConfiguration();
            try
            {
                // prompt is added only on this path, so the refresh call above never sends it.
                extras.Add("prompt", BdAuthClient.PAGEVIEWLOGIN);
                AnalyticsService.TrackEventInBackground("Auth - Open Login");
                // ConfigureAwait(false) lets the rest of this method, including the analytics
                // call, continue without returning to the original context.
                var authResult = await AuthenticationService
                                       .Login(Browser,
                                              flagService,
                                              extras,
                                              new List<string> { "openid", "profile", "email", "offline_access" })
                                       .ConfigureAwait(false);

                // The domain is tracked only when EmailDomain holds a non-null string.
                if (authResult.EmailDomain is string emailDomain)
                {
                    AnalyticsService.TrackEventInBackground("Auth - Login With Email Domain", new Dictionary<string, string>
                    {
                        { "EmailDomain", emailDomain }
                    });
                }

                return authResult;
            }
            catch (AuthenticationException authEx)
            {
                Logger.Error(
                        authEx.InnerType,
                        null,
                        authEx);
                // Login failures become an AuthToken with IsError set and the exception message
                // instead of being rethrown, so callers must check IsError.
                return new AuthToken
                {
                    IsError = true,
                    ErrorMessage = authEx.Message
                };
            }
            catch (Exception ex)
            {
                Logger.Error(
                        "Error retrieving AccessToken in BdAuthClient",
                        ex);
                return new AuthToken
                {
                    IsError = true,
                    ErrorMessage = ex.Message
                };
            }
        }

        private ClientOptions GetClientOptions()
        {
            // The settings are read again on every call, so each auth page uses the configuration
            // current at that moment.
            return ConfigBuilder.GetAppConfiguration()
                                .GetJson<ClientOptions>("appconfiguration-client-auth-options");
        }

        private OidcClientOptions GetOidcClientOptions(ClientOptions clientOptions)
        {
            // The scope matches the list passed to Login in ShowAuthPage, and the policy skips the
            // access-token hash check.
            return new OidcClientOptions
            {
                Authority = clientOptions.AuthorityURL,
                ClientId = clientOptions.AuthClientId,
                Scope = "openid profile email offline_access",
                RedirectUri = clientOptions.AuthCallbackURL,
                Browser = Browser,
                Policy = new Policy { RequireAccessTokenHash = false }
            };
        }

        public async Task<AuthToken> GetCachedAuthToken(bool forceRefresh = false)
        {
            // The field is loaded from storage on first use or when forceRefresh is set. If
            // storage holds nothing, it stays null and every later call reads storage again.
            if (_cachedAuthToken == null || forceRefresh)
            {
                _cachedAuthToken = await GetStoredAuthToken();
            }

            return _cachedAuthToken;
        }

        public async Task<string> GetDbEncryptionKey(string userLookUpId)
        {
            try
            {
                // The stored value is JSON of a pair made of the user lookup id and a base64 key,
                // which ties the key to one user.
                var resultToken = await SecureStorage.GetAsync(DbEncryptionKey)
                                                     .ConfigureAwait(false);
                if (string.IsNullOrEmpty(resultToken))
                {
                    using (var destAes = Aes.Create())
                    {
                        // A 256-bit key is 32 bytes, so its base64 form is 44 characters long.
                        destAes.KeySize = 256;
                        destAes.GenerateKey();
                        resultToken = Convert.ToBase64String(destAes.Key);
                        var storedKey = new KeyValuePair<string, string>(userLookUpId, resultToken);
                        await SecureStorage.SetAsync(DbEncryptionKey,
                                                     JsonConvert.SerializeObject(storedKey));
                        return storedKey.Value;
                    }
                }
                else
                {
                    var cachedAuthToken = JsonConvert.DeserializeObject<KeyValuePair<string, string>>(resultToken);
                    if (cachedAuthToken.Key.Equals(userLookUpId))
                    {
                        return cachedAuthToken.Value;
                    }
                    else
                    {
                        // A key owned by another user is deleted, and the method then calls itself
                        // for this user.
                        SecureStorage.Remove(DbEncryptionKey);
                        return await GetDbEncryptionKey(userLookUpId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including stored text that does not parse as such a pair, is logged
                // and the method returns null.
                LogError("Error parsing stored Db Encryption key", ex);
            }

            return null;
        }

        public async Task<AuthToken> GetStoredAuthToken()
        {
            // Returns null for a missing entry, an empty value or JSON that cannot be parsed; a
            // parse failure only logs a warning.
            string cachedToken = await SecureStorage.GetAsync(CacheKeyAuthToken).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(cachedToken))
            {
                try
                {
                    return JsonConvert.DeserializeObject<AuthToken>(cachedToken);
                }
                catch (Exception ex)
                {
                    LogWarning("Error parsing cached auth token", ex);
                }
            }

            return null;
        }

        public async Task SetCachedAuthToken(AuthToken token, bool persistToKeyStore)
        {
            // The in-memory token is replaced first, even when the stored copy does not end up
            // being the same object.
            _cachedAuthToken = token;

            // True only for a non-null token whose IsRememberMeEnabled is explicitly false, when
            // the caller asks to persist.
            bool isPersistRequired = token?.IsRememberMeEnabled != null &&
                token.IsRememberMeEnabled == false &&
                persistToKeyStore;

            // A null token removes the stored entry; any other token leads to a write.
            if (isPersistRequired || token != null)
            {
                // Retrieve the stored auth token for updating just the keystore variable `rememberMe`
                if (isPersistRequired &&
                    await GetStoredAuthToken() is AuthToken storedToken)
                {
                    // Example: a new token has IsRememberMeEnabled false, persistToKeyStore is
                    // true and a token is already stored. Storage keeps the old token with only
                    // the flag cleared, while memory holds the new token. With no stored token,
                    // the new one is written.
                    token = storedToken;
                    token.IsRememberMeEnabled = false;
                }

                // Convert object to string
                var serializedValue = await Task.Run(() => JsonConvert.SerializeObject(token))
                                                .ConfigureAwait(false);

                // Serialization runs on the thread pool through Task.Run before the value is
                // written.
                await SecureStorage.SetAsync(CacheKeyAuthToken, serializedValue);
            }
            else
            {
                SecureStorage.Remove(CacheKeyAuthToken);
            }
        }
    }
}
