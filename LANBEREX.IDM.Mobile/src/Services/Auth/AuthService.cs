/*
 * Signs the user in through the auth client, checks and re-sends email verification, opens the
 * encrypted local document store, starts sync with a stored or refreshed session cookie, and tears
 * all of it down again on logout. Interactive login runs through DoAuthenticateUser, which
 * classifies the login result, then stores the token, the remember-me flag and, when remember-me
 * is on, the session cookie. StartSync runs under the base Lock and reads the user lookup id kept
 * in local preferences. It re-authenticates when the cookie or token needs renewing, deletes the
 * database when the user changed, and waits with a timeout for the first sync. Shared state is the
 * cached lookup id, the cached cookie guarded by _cookieJarLock, and the semaphore that serializes
 * the login UI. Logout revokes the server session before the local token is cleared, because the
 * revoke call reads that token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Auth;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Exceptions;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Services.Docstore;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Newtonsoft.Json.Linq;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.Jwk;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using Microsoft.Extensions.Logging;
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.IDM.Mobile.Config;
using Newtonsoft.Json;
using SyncSessionCookie = LANBEREX.Docstore.Auth.SyncSessionCookie;
using ClientOptions = LANBEREX.Common.Mobile.Core.Services.Auth.ClientOptions;

#pragma warning disable IDE1006

namespace LANBEREX.IDM.Mobile.Services.Auth
{
    public class AuthService : ServiceBase, IAuthService
    {

        /// <summary>
        /// Preference key that SetCachingEnabled writes and IsCachingEnabled reads back, with false
        /// as the default when nothing is stored.
        /// </summary>
        const string CacheKeySessionCachingEnabled = "sessionCachingEnabled";

        /// <summary>
        /// Preference key for the remember-me choice from the last successful login.
        /// IsKeyStorageEnabled wraps it, and its value is passed to every
        /// AuthClient.SetCachedAuthToken call in this class.
        /// </summary>
        const string PrefsKeyKeyStorageEnabled = "keyStorageEnabled";
        /// <summary>
        /// Preference key behind HasPromptedForKeyStorage; in this class only that property reads
        /// or writes it.
        /// </summary>
        const string PrefsKeyPromptedForKeyStorage = "promptedForKeyStorage";

        /// <summary>
        /// These service properties resolve from IoCRegistry on every access; no reference is kept
        /// in a field.
        /// </summary>
        protected IBdAuthClient AuthClient => IoCRegistry.Locate<IBdAuthClient>();
        protected IDocstoreManager DocManager => IoCRegistry.Locate<IDocstoreManager>();
        protected ISecureStorageService SecureStorage => IoCRegistry.Locate<ISecureStorageService>();
        protected IAppStateManager AppStateManager => IoCRegistry.Locate<IAppStateManager>();

        protected IRemindersManager ReminderManager => IoCRegistry.Locate<IRemindersManager>();

        // Auth service remained to use lock to of monitor for locking as it is being used of parallisation to store access token in secured location in different thread.
        readonly System.Threading.SemaphoreSlim semaphoreSlim = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Seconds StartSync waits for the first-sync handler to complete; when the wait ends with
        /// TimeoutException or TaskCanceledException, StartSync returns StartSyncErrorType.Timeout.
        /// </summary>
        protected int _slimSyncTimeoutSeconds = 30;
        /// <summary>
        /// Guards _cachedCookie together with the secure-storage read or write of the cookie, so
        /// GetCachedCookie and SetCachedCookie never interleave even though each runs on a
        /// thread-pool task.
        /// </summary>
        private object _cookieJarLock = new object();
        /// <summary>
        /// In-memory copy of the lookup id stored under BootStrapLookupIdKey. Null means not loaded
        /// or empty, so GetUserLookupId re-reads preferences; SaveUserLookupId overwrites both
        /// copies.
        /// </summary>
        private string _cachedUserLookupId;
        /// <summary>
        /// Preference key for the current user lookup id. The legacy names checked in
        /// GetLegacyUserLookupId are read through InternalStorageService, not through
        /// LocalPreferences.
        /// </summary>
        private string BootStrapLookupIdKey = "bootstrap";
        /// <summary>
        /// Three states: null means not read yet, so IsCachingEnabled loads it from preferences.
        /// SetCachingEnabled(null) resets it to null while storing false.
        /// </summary>
        protected bool? _isCachingEnabled;
        /// <summary>
        /// Last session cookie read from or written to secure storage; every access in this class
        /// happens inside lock(_cookieJarLock).
        /// </summary>
        private SyncSessionCookie _cachedCookie;

        public AuthService(IErrorHandler errorHandler) : base(errorHandler) { }

        #region IAuthService Implmentation

        /// <summary>
        /// Without connectivity this shows the connectivity alert and returns false, with no result
        /// message. Otherwise it posts a DocstoreAuth to the resend URL and always shows a success
        /// or failure alert before returning.
        /// </summary>
        private async Task<bool> OnEmailResend()
        {
            if (!await EnsureConnectivity(true)) { return false; }

            bool emailSent = false;
            try
            {
                DocstoreAuth docstoreAuth = await BuildDocstoreAuth();
                // Service URLs are read from the app configuration on each call, not cached.
                ServiceOptions upsConfig = ConfigBuilder.GetAppConfiguration().GetJson<ServiceOptions>
                                 ("appconfiguration-service-options");
                await RestService.Post<string>(
                   upsConfig.ResendVerificationEmail.Url,
                   docstoreAuth,
                   RestOptions.IgnoreFailure
               );
                // Only set when the post returns without throwing; any exception leaves it false,
                // so the failure message is shown.
                emailSent = true;

            }
            catch (ResourceNotFoundException ex)
            {
                LogError("User Profile Service Not Found", ex); //Not finding this route is acceptable and should simply leave the default setting
            }
            catch (Exception ex)
            {
                LogError($"User Profile Service error", ex);
            }

            string message = null;

            if (emailSent)
            {
                message = BundleResourceManager.Translate("VerifyEmailSuccess");
            }
            else
            {
                message = BundleResourceManager.Translate("VerifyEmailFailure");
            }
            await Notifier.AlertAsync(message, null, BundleResourceManager.Translate("Ok"));

            return emailSent;
        }

        /// <summary>
        /// The loop repeats only when the result is not cancelled, not email-verified, not
        /// authenticated, and DoShowEmailPrompt is on. Example: a failed login with the prompt on
        /// loops again. An authenticated login with an unverified email stops, because
        /// IsAuthenticated is true. With the prompt off there is exactly one pass.
        /// </summary>
        public async Task<AuthServiceResult> EnforceAuthenticationWithEmail(AuthServiceConfig config)
        {
            var response = AuthServiceResult.AuthFailed;

            do
            {
                response = await AuthenticationWithEmail(config);
            }
            while (!response.IsCancelled && response is not { IsEmailVerified: true } && (response is not { IsAuthenticated: true } && config.DoShowEmailPrompt));

            return response;
        }

        /// <summary>
        /// Authenticates with email.
        /// </summary>
        /// <returns>The with email.</returns>
        /// <param name="config">Config.</param>
        public async Task<AuthServiceResult> AuthenticationWithEmail(AuthServiceConfig config)
        {
            // The email check runs only after a non-cancelled successful login with the prompt
            // enabled. Only the IsEmailVerified flag of VerifyEmailAddress's result is copied, so
            // a Cancelled outcome from the popup is not passed on here.
            var response = await Authenticate(config.IsNewUser, config.DoForceLoginPage, config.BaseLocaleList);

            if (config.DoShowEmailPrompt && response?.IsAuthenticated == true && !response.IsCancelled)
            {
                response.IsEmailVerified = (await VerifyEmailAddress(config.DoShowEmailPrompt, config.EmailPromptTitle, config.EmailPromptMessage))?.IsEmailVerified == true;
            }

            return response;
        }

        /// <summary>
        /// When the stored profile is already Authenticated and no login page is forced, this
        /// returns success without contacting the auth client. Otherwise it runs the interactive
        /// flow. A null result is turned into AuthFailed.
        /// </summary>
        public async Task<AuthServiceResult> Authenticate(bool isNewUser, bool doForceLoginPage, List<string> baseLocaleList)
        {
            AuthServiceResult result = null;
            var userProfile = await UserProfileService.GetUserDoc();


            // A missing profile, whether the database is closed or the document is absent, counts
            // as not authenticated.
            var isAuthUser = (userProfile?.AuthType == IdmUser.IdmAuthType.Authenticated);

            if (isAuthUser && !doForceLoginPage)
            {
                result = AuthServiceResult.AuthSuccess;
            }
            else
            {
                result = await DoAuthenticateUser((isNewUser) ? AuthUserType.NewUser : AuthUserType.ExistingUser, baseLocaleList, doForceLoginPage);
            }

            return result ?? AuthServiceResult.AuthFailed;
        }

        /// <summary>
        /// Asks for email verification 
        /// </summary>
        /// <returns></returns>
        public async Task<AuthServiceResult> VerifyEmailAddress(bool doShowPopUp, string title, string message)
        {
            // Checks the local profile first and asks the server only when that says unverified.
            // RefreshUserEmailVerificationStatus returns Verified only on a positive server
            // answer.
            bool isVerified = await IsEmailVerified();

            if (!isVerified)
            {
                IdmUser.EmailVerificationStatus emailVerStatus = await RefreshUserEmailVerificationStatus();
                isVerified = emailVerStatus == IdmUser.EmailVerificationStatus.Verified;
            }

            if (!isVerified)
            {
                if (doShowPopUp)
                {
                    AlertEventArgs notification = new AlertEventArgs
                    {
                        Title = title ?? BundleResourceManager.Translate("VerifyEmailTitle"),
                        Message = message ?? BundleResourceManager.Translate("VerifyEmailMessage"),
                        AlertType = AlertEventType.Other,
                        ExtraViewData = "VerifyEmail"
                    };
                    notification.Buttons.Add(new AlertButtonConfig(AlertButtonType.Confirm, BundleResourceManager.Translate("VerifyEmailResend"), null, true));
                    notification.Buttons.Add(new AlertButtonConfig(AlertButtonType.Cancel, BundleResourceManager.Translate("VerifyEmailCancel"), null));
                    AnalyticsService.TrackEventInBackground("Auth Alert - View");
                    AlertButtonConfig response = await Notifier.AlertAsync(notification);

                    // A dismissed alert (null) and the Cancel button both end with Cancelled
                    // rather than EmailFailed.
                    if (response == null || response.ButtonType == AlertButtonType.Cancel)
                    {
                        AnalyticsService.TrackEventInBackground("Auth Alert - Cancel");
                        return AuthServiceResult.Cancelled;
                    }

                    // Resending does not change isVerified, so after a resend the method still
                    // returns EmailFailed.
                    if ((bool)response.ButtonData)
                    {
                        AnalyticsService.TrackEventInBackground("Auth Alert - Resend Email Verification");
                        await OnEmailResend();
                    }
                }
            }

            if (isVerified)
            {
                return AuthServiceResult.FullSuccess;
            }

            // Reached whenever the email stays unverified, including after a resend and whenever
            // doShowPopUp is false.
            return AuthServiceResult.EmailFailed;
        }

        /// <summary>
        /// Returns whether OnEmailResend's post completed; the analytics event is tracked before
        /// the connectivity check, so it is logged even when offline.
        /// </summary>
        public async Task<bool> ResedEmailVerification()
        {
            AnalyticsService.TrackEventInBackground("Auth - Resend Email Verification");
            return await OnEmailResend();

        }

        /// <summary>
        /// Reads only the local profile, with no network call; a missing profile gives false.
        /// </summary>
        public async Task<bool> IsEmailVerified()
        {
            IdmUser userProfile = await UserProfileService.GetUserDoc();
            return userProfile?.EmailVerification == IdmUser.EmailVerificationStatus.Verified;

        }

        /// <summary>
        /// Runs the reset UI under the base Lock and returns true whenever ShowReset completes
        /// without throwing. The returned token is not inspected or stored.
        /// </summary>
        public async Task<bool> ResetPassword()
        {
            await Lock();

            AuthToken authResult = null;

            try
            {
                authResult = await AuthClient.ShowReset();
            }
            catch (Exception ex)
            {
                // Adds the token text, or "null" when none was assigned, to the exception data
                // before it is logged.
                ex.Data.Add("authResult", authResult?.ToString() ?? "null");
               
                Logger.Error("Failed in AuthService.ResetPassword", ex);
                return false;
            }
            finally
            {
                // The lock is released on both the success and the failure path.
                ReleaseLock();
            }
            return true;
        }

        /// <summary>
        /// First a quick check without the semaphore: for an existing user with no forced page, a
        /// docstore cookie for the same lookup id that is non-anonymous means success. A failure of
        /// that check is only logged and falls through to the interactive login.
        /// </summary>
        async Task<AuthServiceResult> DoAuthenticateUser(AuthUserType authUserType, List<string> baseLocaleList, bool doForceLoginPage = false, bool forceRefreshSession = false)
        {
            try
            {
                var username = await GetUserLookupId().ConfigureAwait(false);

                // If the user is already logged in then return an AuthServiceResult with the result
                if (authUserType != AuthUserType.NewUser && !doForceLoginPage && IsAlreadyLoggedIn(true, username))
                {
                    return AuthServiceResult.AuthSuccess;
                }
            }
            catch (Exception ex)
            {
                LogWarning("Failed to confirm that existing auth token is valid", ex);
            }

            // Serializes the interactive login and the storing of token and cookie; the finally
            // block releases it on every return path.
            await semaphoreSlim.WaitAsync();
            try
            {
                // Login/auth the user
                AuthToken authResult;
                if (authUserType == AuthUserType.NewUser)
                {
                    authResult = await AuthClient.ShowSignUp();
                }
                else
                {
                    authResult = await AuthClient.ShowLogin(doForceLoginPage, forceRefreshSession);
                }

                // The first matching branch wins. Null or "UserCancel" gives Cancelled,
                // "showToCPage" gives TriggerToCPage, a description containing "rule-error" gives
                // AuthUPSConnectionFailed, any other error gives AuthFailed, and a token whose
                // session cookie is invalid now also gives AuthFailed.
                if (authResult == null || (authResult.IsError && authResult.ErrorMessage != null && authResult.ErrorMessage.Equals("UserCancel")))
                {
                    return AuthServiceResult.Cancelled;
                }
                else if (authResult.IsError && authResult.ErrorMessage != null && authResult.ErrorMessage.Equals("showToCPage"))
                {
                    return AuthServiceResult.TriggerToCPage;
                }
                else if (authResult.IsError && authResult.ErrorDescription != null && authResult.ErrorDescription.Contains("rule-error"))
                {
                    LogError("AuthO giving error response while connecting to UPS service or executing other rules." + authResult.ErrorDescription);
                    var upsFailedResult = AuthServiceResult.AuthUPSConnectionFailed;
                    // The error description is copied onto the result so callers can see the rule
                    // failure text.
                    upsFailedResult.ErrorDescription = authResult.ErrorDescription;
                    return upsFailedResult;
                }
                else if (authResult.IsError)
                {
                    LogError("AuthO service is giving error");
                    return AuthServiceResult.AuthFailed;
                }
                else if (!AuthToken.IsSessionCookieValid(authResult, TimeProvider.CurrentDateTime))
                {
                    // Ensure that we don't have stale authtoken stored in cache.
                    await AuthClient.SetCachedAuthToken(null, IsKeyStorageEnabled);
                    // Passing null stores false and resets the in-memory flag. Unlike passing
                    // false, it does not clear the cached cookie.
                    await SetCachingEnabled(null);
                    LogError("Authentication token is invalid");
                    return AuthServiceResult.AuthFailed;
                }

                // Store auth token in keychain and store preference on whether auth tokens are stored locally.
                IsKeyStorageEnabled = authResult?.IsRememberMeEnabled == true;

                // Puts the token's locale at the front of the caller's list, which changes that
                // list. Example: ["en-US"] with token locale "fr-FR" becomes ["fr-FR","en-US"]; a
                // list already starting with "fr-FR" is left unchanged. StartSync passes a fresh
                // empty list.
                if (authResult.auth0UsermetaLocale != null)
                {
                    //if the auth0's locale is not the same as CT bundles locale
                    if (!string.Equals(baseLocaleList?.FirstOrDefault(), authResult.auth0UsermetaLocale))
                    {
                        baseLocaleList.Insert(0, authResult.auth0UsermetaLocale);
                    }
                }

                await AuthClient.SetCachedAuthToken(authResult, IsKeyStorageEnabled);

                // The cookie goes to secure storage only with remember-me on; writing it also
                // stamps the last-fetched time StartSync uses. When the flag is false, the
                // following SetCachingEnabled(false) removes any earlier stored cookie.
                if (authResult?.IsRememberMeEnabled == true)
                {
                    await SetCachedCookie(ConvertSessionCookie(authResult.SessionCookie));
                }

                await SetCachingEnabled(authResult?.IsRememberMeEnabled);

                // At first login the database may not be open yet. StartSync then makes the same
                // profile update once sync has started for a user without cached info.
                if (Repo.IsInitialized())
                {
                    await UserProfileService.UpdateAuthenticationStatus(true, authResult.IsEmailVerified == true);
                }

                return AuthServiceResult.AuthSuccess;
            }
            catch (Exception ex)
            {
                // Any exception, including from token or cookie storage, is reported as
                // AuthFailed.
                LogWarning("Failed to authenticate user", ex);
                LogError("Error getting response from Auth service", ex);
                return AuthServiceResult.AuthFailed;
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Needs a non-null username, a docstore login, and a docstore cookie for that lookup id.
        /// The cookie's anonymity must then match the request: with isAuthUser true, an anonymous
        /// cookie gives false.
        /// </summary>
        private bool IsAlreadyLoggedIn(bool isAuthUser, string username)
        {
            if (username != null && DocManager.IsLoggedIn() && DocManager.Cookie.UserLookupId == username)
            {
                if (isAuthUser)
                {
                    return !DocManager.Cookie.IsAnonymous;
                }
                else
                {
                    return DocManager.Cookie.IsAnonymous;
                }
            }

            return false;
        }

        /// <summary>
        /// true and false are both stored as given; null is stored as false but leaves the
        /// in-memory flag unset. Only an explicit false also deletes the cached session cookie.
        /// </summary>
        public Task SetCachingEnabled(bool? enabled)
        {
            _isCachingEnabled = enabled;
            LocalPreferences.Set(CacheKeySessionCachingEnabled, enabled == true);

            if (enabled == false)
            {
                return SetCachedCookie(null);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads the flag from preferences once, then serves the in-memory value until
        /// SetCachingEnabled changes it.
        /// </summary>
        public Task<bool> IsCachingEnabled()
        {
            if (!_isCachingEnabled.HasValue)
            {
                _isCachingEnabled = LocalPreferences.Get(CacheKeySessionCachingEnabled, false);
            }

            return Task.FromResult(_isCachingEnabled.Value);
        }

        /// <summary>
        /// Opens the local store without syncing. It returns false at the first missing piece:
        /// lookup id, cached token, encryption key, a successful Initialize, or any IdmUser
        /// document. An already initialized store is reused.
        /// </summary>
        public async Task<bool> InitLocalStorage()
        {
            var userlookupId = await GetUserLookupId();
            if (string.IsNullOrWhiteSpace(userlookupId))
            {
                return false;
            }

            var token = await GetCachedAuthToken();
            var key = await GetDbEncryptionKey(userlookupId);

            if (token == null || key == null)
            {
                return false;
            }

            if (!DocManager.IsInitialized())
            {
                // The null-forgiving mark relies on the null check just above.
                if (!await DocManager.Initialize(userlookupId, key!))
                {
                    return false;
                }
            }

            // int.MaxValue fetches every IdmUser document; the first one supplies the profile id
            // used to configure channels.
            var profilelist = DocManager.RepoInstance.GetAllDocumentsOfType<IdmUser>(int.MaxValue);
            var profile = profilelist?.FirstOrDefault();

            if (profile == null)
            {
                return false;
            }

            DocManager.ConfigureChannelsForSave(profile.Id, userlookupId);

            return DocManager.IsInitialized();
        }

        /// <summary>
        /// Runs entirely under the base Lock. It checks configuration, tries a fast path using the
        /// existing docstore login, renews the cookie or token when needed, and handles a user
        /// switch or legacy data. It then opens the database, checks connectivity, starts sync and
        /// waits for the first-sync handler.
        /// </summary>
        public async Task<StartSyncResult> StartSync(bool forceNewSession = false, bool forceRefreshSession = false)
        {
            await Lock();
            try
            {
                var hasRegion = ConfigBuilder.IsRegionConfigured();

                var sgOptions = ConfigBuilder.GetAppConfiguration().GetJson<AppServiceOptions>("sync-gateway-options");
                var hasSgUrl = !string.IsNullOrWhiteSpace(sgOptions?.Url);

                // With no region or no sync gateway URL, the local session is cleared but the
                // server session is not revoked. DoRevokeSession(false, true) never stops
                // analytics, so its response stays false. Execution then continues.
                if (!hasRegion || !hasSgUrl)
                {
                    await DoRevokeSession(false, true);
                }

                int syncGatewayTokeRefreshInterval = ConfigBuilder.GetAppConfiguration().GetInt("syncgateway-token-refresh-interval");
                // When no fetch time has been stored, the current time is used as the last fetch.
                // SetCachedCookie writes this value whenever it stores a cookie.
                var lastSyncTime = LocalPreferences.Get("syncGatewayTokenLastFetchedTime", (DateTimeOffset?)TimeProvider.CurrentDateTime);
                var callSG = AuthToken.IsPeriodicSGCallRequired(lastSyncTime.Value, syncGatewayTokeRefreshInterval, TimeProvider.CurrentDateTime);

                var refreshLocalCookie = false;

                var authToken = (AuthToken)null;

                var userDoc = (IdmUser)null;
                var userLookupId = await GetUserLookupId();

                // Fast path: with a known lookup id, open the database if needed. If the region is
                // set, no new session is forced, the docstore login matches, and sync starts with
                // the existing cookie, this returns success without touching the token or the
                // stored cookie.
                if (string.IsNullOrWhiteSpace(userLookupId) == false)
                {
                    var isInitialized = DocManager.IsInitialized();
                    if (!isInitialized)
                    {
                        authToken = await GetCachedAuthToken();
                        var key = await GetDbEncryptionKey(userLookupId);

                        isInitialized = await DocManager.Initialize(userLookupId, key);
                    }

                    if (isInitialized)
                    {
                        userDoc = await UserProfileService.GetUserDoc();
                        if (userDoc != null)
                        {
                            // A user from before regions existed gets the US region here, which
                            // can turn the later NoRegion outcome into a normal continuation.
                            if (hasRegion is false && ConfigBuilder.IsPreGlobalizationUser(userDoc))
                            {
                                await ConfigBuilder.SetRegion(new RegionSelection { Country = "US" });
                                hasRegion = ConfigBuilder.IsRegionConfigured();
                            }

                            DocManager.ConfigureChannelsForSave(userDoc.Id, userLookupId);

                            // The anonymity expected by IsAlreadyLoggedIn follows the profile's
                            // AuthType, so an authenticated profile needs a non-anonymous docstore
                            // cookie.
                            if (hasRegion && !forceNewSession && IsAlreadyLoggedIn(userDoc?.AuthType == IdmUser.IdmAuthType.Authenticated, userLookupId)
                                    && DocManager.StartSync(DocManager.Cookie, false))
                            {
                                return new StartSyncResult(true);
                            }
                        }
                    }
                }

                // NoRegion is returned only after the US fallback above has had its chance.
                if (!hasRegion)
                {
                    return new StartSyncResult(false, StartSyncResult.StartSyncErrorType.NoRegion);
                }

                // GetCachedCookie already returns null for an expired cookie, a cookie for another
                // user, or one without a session id.
                var sessionCookie = await GetCachedCookie(userLookupId);

                authToken = await GetCachedAuthToken();

                // The cookie is rebuilt when a refresh is forced, the periodic call is due, or the
                // cookie is missing, anonymous or for another user. Login is repeated only when
                // forced or due, or when the token's own session cookie is invalid. Example:
                // expired stored cookie, valid token cookie: no login UI, and the cookie is
                // rebuilt from the token.
                if (forceNewSession ||
                    forceRefreshSession ||
                    callSG ||
                    sessionCookie == null ||
                    sessionCookie.IsAnonymous ||
                    sessionCookie.UserLookupId != userLookupId)
                {
                    refreshLocalCookie = true;

                    if (forceNewSession ||
                        forceRefreshSession ||
                        callSG ||
                        !AuthToken.IsSessionCookieValid(authToken, TimeProvider.CurrentDateTime))
                    {
                        // forceNewSession doubles as doForceLoginPage, and an empty locale list is
                        // passed because no locale list is kept here.
                        var authResult = await DoAuthenticateUser(AuthUserType.ExistingUser, new List<string>(), forceNewSession, forceRefreshSession);

                        if (authResult?.IsAuthenticated != true)
                        {
                            return new StartSyncResult(false, StartSyncResult.StartSyncErrorType.Unauthorized);
                        }

                        authToken = await GetCachedAuthToken();
                    }

                    // refreshLocalCookie is always true inside this block.
                    if (refreshLocalCookie)
                    {
                        // The rebuilt cookie is used for this sync only; it is written to storage
                        // only by DoAuthenticateUser with remember-me on.
                        sessionCookie = ConvertSessionCookie(authToken.SessionCookie);
                    }

                    if (sessionCookie == null)
                    {
                        return new StartSyncResult(false, StartSyncResult.StartSyncErrorType.NoSession);
                    }
                }

                // A user counts as new when there is no profile document or onboarding was never
                // completed.
                var isNewUser = userDoc?.OnboardingCompletedOn == null;
                var noCachedUserInfo = string.IsNullOrWhiteSpace(userLookupId);

                var legacyUserLookupId = await GetLegacyUserLookupId();

                // Legacy data deletes the database and the legacy entries. A lookup id that
                // differs from the cookie's deletes the database. A missing profile alone deletes
                // nothing. In all three cases the user is treated as fresh, under the cookie's
                // lookup id.
                if (legacyUserLookupId != null || (!noCachedUserInfo && (sessionCookie.UserLookupId != userLookupId || userDoc == null)))
                {
                    if (legacyUserLookupId != null)
                    {
                        DocManager.DeleteDatabaseFile();
                        await RemoveLegacyUserLookupId();
                    }
                    else if (sessionCookie.UserLookupId != userLookupId)
                    {
                        DocManager.DeleteDatabaseFile();
                    }

                    noCachedUserInfo = true;

                    userLookupId = sessionCookie.UserLookupId;
                    isNewUser = true;
                }

                if (noCachedUserInfo)
                {
                    // Makes the cookie's lookup id the current one for later calls and prepares
                    // the profile preload for it.
                    await SaveUserLookupId(sessionCookie.UserLookupId);

                    await UserProfileService.ConfigureUserPreload(sessionCookie.UserLookupId);
                }

                // Without a sync gateway URL the docstore must be reset successfully or the start
                // fails.
                if (!hasSgUrl && DocManager.Reset() == false)
                {
                    LogWarning("Failed to reset sync gateway", null);
                    return new StartSyncResult(false, StartSyncResult.StartSyncErrorType.SyncGatewayStartFailure);
                }

                // The database may be closed after a deletion above or may never have been opened;
                // it is opened with the key for the cookie's lookup id.
                if (!DocManager.IsInitialized())
                {
                    var key = await GetDbEncryptionKey(sessionCookie.UserLookupId);

                    if (await DocManager.Initialize(sessionCookie.UserLookupId, key) == false)
                    {
                        return new StartSyncResult(false, StartSyncResult.StartSyncErrorType.FailedToOpenDbFile);
                    }
                }

                // A returning user with cached info proceeds without any connectivity check.
                if (noCachedUserInfo && !await EnsureConnectivity(true))
                {
                    return new StartSyncResult(false, StartSyncResult.StartSyncErrorType.NoConnectivity);
                }

                // The handler sets true after configuring channels from a freshly read user
                // lookup, and false when none is readable. Only completion within the timeout is
                // awaited; the true or false value is not inspected.
                var syncStartCompletionSource = new TaskCompletionSource<bool>();

                // TrySetResult makes a second invocation, from the event and from the direct call
                // below, harmless.
                async void firstSyncCompletedEventHandler(object sender, EventArgs args)
                {
                    var userLookup = await UserProfileService.GetUserLookup(useCached: false);

                    if (userLookup == null)
                    {
                        syncStartCompletionSource.TrySetResult(false);
                    }
                    else
                    {
                        DocManager.ConfigureChannelsForSave(userLookup.IdmUserId, userLookup.Id);
                        syncStartCompletionSource.TrySetResult(true);
                    }
                }


                EventHandler<EventArgs> firstSyncCompletedHandler = firstSyncCompletedEventHandler;
                DocManager.FirstSyncCompleted -= firstSyncCompletedHandler;
                // Subscribed before StartSync so a completion raised while sync starts is not
                // missed.
                DocManager.FirstSyncCompleted += firstSyncCompletedHandler;

                try
                {
                    if (!DocManager.StartSync(sessionCookie, isNewUser))
                    {
                        return new StartSyncResult(false, StartSyncResult.StartSyncErrorType.SyncGatewayStartFailure);
                    }

                    // When this lookup id has already finished a first sync, the handler is called
                    // directly so the wait does not depend on the event firing again.
                    if (DocManager.IsFirstSyncCompleted(sessionCookie.UserLookupId))
                    {
                        firstSyncCompletedEventHandler(this, EventArgs.Empty);
                    }
                    await syncStartCompletionSource.Task.WithTimeout(TimeSpan.FromSeconds(_slimSyncTimeoutSeconds));

                    // For a fresh user this marks the profile authenticated with the token's email
                    // flag and copies the nickname, which DoAuthenticateUser could not do while
                    // the database was closed.
                    if (noCachedUserInfo && authToken != null)
                    {
                        await UserProfileService.UpdateAuthenticationStatus(true, authToken.IsEmailVerified == true);
                        await UpdateInitialUserNickname();
                    }

                    return new StartSyncResult(true);
                }
                catch (Exception ex)
                {
                    // Exact type match: exception types derived from these two fall through to
                    // logging and Unspecified.
                    var type = ex.GetType();

                    if (type == typeof(TimeoutException) || type == typeof(TaskCanceledException))
                    {
                        return new StartSyncResult(false, StartSyncResult.StartSyncErrorType.Timeout);
                    }

                    LogError("Error starting sync", ex);
                }
            }
            catch (Exception ex)
            {
                LogError("Error logging in", ex);
            }
            finally
            {
                ReleaseLock();
            }

            // Reached after any logged exception from either try block.
            return new StartSyncResult(false, StartSyncResult.StartSyncErrorType.Unspecified);
        }

        /// <summary>
        /// Returns null unless both the profile document and a freshly read user lookup exist, or
        /// when anything throws. Callers check UserLookupId before using the result.
        /// </summary>
        async Task<DocstoreAuth> BuildDocstoreAuth()
        {
            try
            {
                var userProfile = await UserProfileService.GetUserDoc();
                var userLookup = await UserProfileService.GetUserLookup(useCached: false);

                if (userProfile != null && userLookup != null)
                {
                    var app = SystemInfoService?.GetApplicationVersion(false);
                    var authToken = await AuthClient.GetCachedAuthToken(false);
                    var nativeHostCultureInfo = Localize?.GetCurrentCultureInfo();

                    return new DocstoreAuth
                    {
                        UserLookupId = userLookup?.Id,
                        IdToken = authToken?.IdToken,
                        ClientVersion = app,
                        LgbResolvedCountryCode = ConfigBuilder.SelectedCountry,
                        SupportIdentifier = authToken?.SupportIdentifier,
                        Locale = nativeHostCultureInfo?.Name
                    };
                }
            }

            catch (Exception ex)
            {
                LogError("Error building docstore auth object", ex);
            }

            return null;
        }


        /// <summary>
        /// Only fills an empty nickname from the cached token. The save is not awaited; its failure
        /// is only logged.
        /// </summary>
        async Task UpdateInitialUserNickname()
        {
            var user = await UserProfileService.GetUserDoc();
            if (user != null && string.IsNullOrEmpty(user.NickName))
            {
                var authToken = await AuthClient.GetCachedAuthToken(false);
                if (authToken != null && !string.IsNullOrEmpty(authToken.UserNickname))
                {
                    UserProfileService.UpdateNickName(authToken.UserNickname).ContinueWithExceptionHandler(e =>
                    {
                        if (e != null)
                        {
                            LogError($"Unable to save user's nickname to ${authToken.UserNickname}", e);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Reads the token without the flag set, as the other token reads here do.
        /// </summary>
        public Task<AuthToken> GetCachedAuthToken()
        {
            return AuthClient.GetCachedAuthToken(false);
        }

        public Task<string> GetDbEncryptionKey(string userLookUpId)
        {
            return AuthClient.GetDbEncryptionKey(userLookUpId);
        }

        /// <summary>
        /// A fixed name, so one cookie is stored per device; the owning user is checked through
        /// UserLookupId on each read.
        /// </summary>
        string GetCookieFileName()
        {
            return $"session";
        }

        /// <summary>
        /// Reloads from secure storage when nothing is cached, a refresh is forced, or the cached
        /// cookie is for another user. It then discards a cookie that has expired (Expires at or
        /// before now), belongs to another user, or has no session id. Example: stored cookie for
        /// user A, request for B: reload, still A, so null.
        /// </summary>
        protected Task<SyncSessionCookie> GetCachedCookie(string username, bool forceRefresh = false)
        {
            return Task.Run(() =>
            {
                lock (_cookieJarLock)
                {
                    if (_cachedCookie == null || forceRefresh || _cachedCookie.UserLookupId != username)
                    {
                        var cookieFileName = GetCookieFileName();

                        // Blocking waits are used because the lock statement cannot contain an
                        // await; Task.Run keeps the block off the caller's thread.
                        var result = SecureStorage.GetAsync(cookieFileName).WaitSynchronouslyForResult();

                        _cachedCookie = string.IsNullOrWhiteSpace(result) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<SyncSessionCookie>(result);
                    }

                    if (_cachedCookie != null)
                    {
                        if (_cachedCookie.Expires <= TimeProvider.CurrentDateTime || _cachedCookie.UserLookupId != username ||
                            _cachedCookie.SessionId == null)
                        {
                            // Only the in-memory copy is cleared; the stored cookie stays until
                            // SetCachedCookie(null) removes it.
                            _cachedCookie = null;
                        }
                    }

                    return _cachedCookie;
                }
            });

        }

        /// <summary>
        /// Null removes the stored cookie. Otherwise the cookie is stored as JSON and the fetch
        /// time that StartSync compares with the refresh interval is stamped.
        /// </summary>
        Task SetCachedCookie(SyncSessionCookie cookie)
        {
            return Task.Run(() =>
            {
                lock (_cookieJarLock)
                {
                    _cachedCookie = cookie;

                    var cookieFileName = GetCookieFileName();

                    if (cookie is null)
                    {
                        SecureStorage.Remove(cookieFileName);
                    }
                    else
                    {
                        var key = Newtonsoft.Json.JsonConvert.SerializeObject(cookie);
                        SecureStorage.SetAsync(cookieFileName, key).Wait();
                        LocalPreferences.Set("syncGatewayTokenLastFetchedTime", TimeProvider.CurrentDateTime);
                    }
                }
            });

        }


        /// <summary>
        /// Tracks the logout event even when called for an internal cleanup through this public
        /// entry.
        /// </summary>
        public Task RevokeSession(bool stopAnalytics, bool revokeSGSession = false)
        {
            AnalyticsService.TrackEventInBackground("Auth - Logout");

            return DoRevokeSession(stopAnalytics, revokeSGSession);
        }

        /// <summary>
        /// Order matters. Analytics stop first, then the wait for a running sync. The server revoke
        /// needs revokeSGSession and a true result from AnalyticsService.Stop. It runs before the
        /// token is cleared, because RevokeSyncGatewaySession reads the cached token for its
        /// Authorization header. Cookie, token, caching flag and sync are cleared last.
        /// </summary>
        private async Task DoRevokeSession(bool stopAnalytics, bool revokeSGSession)
        {
            bool response = false;
            if (stopAnalytics)
            {
                response = AnalyticsService.Stop();
            }

            // The session is not revoked until a running sync reports completed, checked every
            // 100 ms; a sync never started, stopped or offline makes no more progress and is not
            // waited for.
            await DoWithRetryAsync();
            if (revokeSGSession && response)
            {
                await RevokeSyncGatewaySession();
            }

            await SetCachedCookie(null);

            await AuthClient.SetCachedAuthToken(null, IsKeyStorageEnabled);
            await SetCachingEnabled(null);

            DocManager.StopSync(true);
        }

        /// <summary>
        /// When DirectionalStatus is not a DirectionalRepoSyncStatus, including null, the loop ends
        /// at once.
        /// </summary>
        public async Task DoWithRetryAsync()
        {
            while (Repo.GetSyncStatus().DirectionalStatus is DirectionalRepoSyncStatus status
                   && status.State != DirectionalSyncState.Stopped && status.State != DirectionalSyncState.Offline
                   && status.IsSyncCompleted() == false)
                await Task.Delay(100);

        }

        /// <summary>
        /// Needs docstore auth with a lookup id, a configured region and connectivity. The server's
        /// JSON "value" decides the result. When it differs from the local flag and the repo is
        /// open, the profile is updated. Any other outcome, including offline, null response, parse
        /// failure or false, gives Waiting.
        /// </summary>
        public async Task<IdmUser.EmailVerificationStatus> RefreshUserEmailVerificationStatus()
        {
            DocstoreAuth docstoreAuth = await BuildDocstoreAuth();

            if (docstoreAuth?.UserLookupId != null && ConfigBuilder.IsRegionConfigured() && ConnectivityService.IsConnected)
            {

                ServiceOptions upsConfig = ConfigBuilder.GetAppConfiguration().GetJson<ServiceOptions>
                                          ("appconfiguration-service-options");
                var result = await RestService.Post<string>(
                    upsConfig.HasUserVerifiedEmailAddress.Url,
                    docstoreAuth,
                    RestOptions.IgnoreFailure
                );

                if (result != null)
                {
                    try
                    {
                        var response = JObject.Parse(result);

                        if (response != null)
                        {
                            // A missing or non-boolean "value" throws here and is logged with the
                            // raw response text.
                            var isEmailVerified = (bool)response.SelectToken("value");

                            if (isEmailVerified != await IsEmailVerified() && Repo.IsInitialized())
                            {
                                await UserProfileService.UpdateAuthenticationStatus(true, true);
                            }

                            if (isEmailVerified)
                            {
                                return IdmUser.EmailVerificationStatus.Verified;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        errorHandler.LogError(this, $"Unable to parse response from user email verification call: {result}", exception);
                    }
                }
            }

            return IdmUser.EmailVerificationStatus.Waiting;
        }

        /// <summary>
        /// Sends a delete for the sync gateway session with the bearer header; it is skipped when
        /// no docstore auth can be built, and failures are logged with any response text.
        /// </summary>
        public async Task RevokeSyncGatewaySession()
        {
            DocstoreAuth docstoreAuth = await BuildDocstoreAuth();
            if (docstoreAuth?.UserLookupId != null)
            {
                string result = string.Empty;
                try
                {
                    ServiceOptions upsConfig = ConfigBuilder.GetAppConfiguration().GetJson<ServiceOptions>
                                   ("appconfiguration-service-options");
                    var authToken = await GetCachedAuthToken();
                    Dictionary<string, string> customHeaders = await GetAuthorizationHttpHeader(authToken);

                    //Delete the sync gateway session
                    result = await RestService.Delete<string>(upsConfig.Session.Delete,
                                                              docstoreAuth, customHeaders, RestOptions.IgnoreFailure);
                }
                catch (Exception ex)
                {

                    errorHandler.LogError(this, "Unable to revoke sync gateway session: " + result, ex);
                }
            }
        }

        /// <summary>
        /// Returns "Authorization" http header from secured location
        /// </summary>
        /// <returns>The http header.</returns>
        public async Task<Dictionary<string, string>> GetAuthorizationHttpHeader(AuthToken authToken = null)
        {
            if (authToken == null)
            {
                authToken = await AuthClient.GetCachedAuthToken(false);

            }

            if (authToken != null)
            {
                var header = new Dictionary<string, string>
                {
                    { "Authorization",  "Bearer " + authToken.AccessToken }
                };

                return header;
            }

            return null;
        }

        /// <summary>
        /// Whitespace counts as missing; keeping the cached value null makes the next call read
        /// preferences again.
        /// </summary>
        Task<string> GetUserLookupId()
        {
            if (_cachedUserLookupId == null)
            {
                _cachedUserLookupId = LocalPreferences.Get(BootStrapLookupIdKey, (string)null);
            }

            if (string.IsNullOrWhiteSpace(_cachedUserLookupId))
            {
                _cachedUserLookupId = null;
            }

            return Task.FromResult(_cachedUserLookupId);
        }

        /// <summary>
        /// Checks "bootstrap2" before "bootstrap" in internal storage and returns the first
        /// non-empty value; read errors are ignored so a missing entry moves on to the next name.
        /// </summary>
        async Task<string> GetLegacyUserLookupId()
        {
            string[] legacyKeys = new string[] { "bootstrap2", "bootstrap" };
            foreach (var item in legacyKeys)
            {
                try
                {
                    var userLookupId = await InternalStorageService.ReadASCIIAsync(item);
                    if (string.IsNullOrEmpty(userLookupId) is false)
                    {
                        return userLookupId;
                    }
                }
                catch
                {

                }
            }
            return null;
        }

        /// <summary>
        /// Deletes both legacy entries independently, ignoring errors, so one failure does not stop
        /// the other.
        /// </summary>
        async Task RemoveLegacyUserLookupId()
        {
            string[] legacyKeys = new string[] { "bootstrap2", "bootstrap" };
            foreach (var item in legacyKeys)
            {
                try
                {
                    await InternalStorageService.Delete(item);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Updates the in-memory copy and the preference together, so GetUserLookupId returns the
        /// new id without re-reading.
        /// </summary>
        Task SaveUserLookupId(string userlookupId)
        {
            _cachedUserLookupId = userlookupId;

            LocalPreferences.Set(BootStrapLookupIdKey, userlookupId);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns true at once when connected; otherwise it optionally shows a status alert with a
        /// single acknowledge button and returns false.
        /// </summary>
        protected async Task<bool> EnsureConnectivity(bool showPopup)
        {
            if (ConnectivityService.IsConnected)
            {
                return true;
            }

            if (showPopup)
            {
                var title = BundleResourceManager.Translate("AuthConnectivityAlertTitle");
                var message = BundleResourceManager.Translate("AuthConnectivityAlertMessage");
                var buttonOk = BundleResourceManager.Translate("AuthConnectivityAckButton");

                AlertEventArgs notification = new AlertEventArgs
                {
                    Title = title,
                    Message = message,
                    AlertType = AlertEventType.Status
                };

                notification.Buttons.Add(new AlertButtonConfig(AlertButtonType.Cancel, buttonOk));
                await Notifier.AlertAsync(notification);
            }

            return false;
        }

        /// <summary>
        /// Each step must hold: a lookup id, a non-anonymous cookie, a freshly read lookup with the
        /// same id, and an authenticated profile. Then user stats must exist; any missing piece
        /// returns false.
        /// </summary>
        public async Task<bool> HasCompletedInitialSyncOnce()
        {
            var lookupId = await GetUserLookupId();
            if (string.IsNullOrWhiteSpace(lookupId))
            {
                return false;
            }

            var sessionCookie = await GetCachedCookie(lookupId);

            if ((sessionCookie == null) || (sessionCookie.IsAnonymous))
            { // When we finish the initial sync, we get the authoritative SGCookie, setting !anonymous
                return false;
            }

            var userbytes = await UserProfileService.GetUserLookup(useCached: false);
            if ((userbytes == null) || (userbytes.Id != lookupId))
            { // This most likely means we timed-out while reading/writing this data. Needs to retry.
                return false;
            }

            var userProfile = await UserProfileService.GetUserDoc();

            if ((userProfile == null) || (userProfile.AuthType != IdmUser.IdmAuthType.Authenticated))
            { // This most likely means we timed-out while reading/writing this data. Needs to retry.
                return false;
            }

            var oc = await UserProfileService.GetUserStats();

            return oc != null;
        }

        #endregion


        /// <summary>
        /// Read from preferences on every access, defaulting to false; DoAuthenticateUser sets it
        /// from the remember-me flag.
        /// </summary>
        private bool IsKeyStorageEnabled
        {
            get { return LocalPreferences.Get(PrefsKeyKeyStorageEnabled, false); }
            set { LocalPreferences.Set(PrefsKeyKeyStorageEnabled, value); }
        }

        private bool HasPromptedForKeyStorage
        {
            get { return LocalPreferences.Get(PrefsKeyPromptedForKeyStorage, false); }
            set { LocalPreferences.Set(PrefsKeyPromptedForKeyStorage, value); }
        }

        /// <summary>
        /// To show the error pop-up and retry button 
        /// </summary>
        /// <param name="startSyncResult"></param>
        /// <returns></returns>
        public async Task<bool> ShowLoginError(StartSyncResult startSyncResult)
        {
            // If isSuccessFull is true then isRetryNeeded is always false

            if (startSyncResult.IsSuccess)
            {
                return false;
            }

            var title = string.Empty;
            var message = string.Empty;
            var buttonOk = null as string;
            var buttonCancel = null as string;

            // A null error is treated as Unspecified and shows the generic authentication failure
            // alert.
            switch (startSyncResult.Error ?? StartSyncResult.StartSyncErrorType.Unspecified)
            {
                case StartSyncResult.StartSyncErrorType.Unauthorized:
                case StartSyncResult.StartSyncErrorType.NoConnectivity:
                    return false;
                case StartSyncResult.StartSyncErrorType.Timeout:
                    title = AppResources.SyncTimeoutAlertTitle;
                    message = AppResources.SyncTimeoutAlertMessage;
                    buttonOk = AppResources.SyncTimeoutAckButton;
                    buttonCancel = AppResources.SyncErrorCancelButton;
                    break;
                default:
                    title = AppResources.AuthFailedAlertTitle;
                    message = AppResources.AuthFailedAlertMessage;
                    buttonCancel = AppResources.AuthFailedAlertAckButton;
                    break;
            }

            AlertEventArgs notification = new AlertEventArgs
            {
                Title = title,
                Message = message,
                AlertType = AlertEventType.Status,
                Buttons = new List<AlertButtonConfig>()
            };

            // Cancel is added before Confirm, so the list holds them in that order when both
            // exist.
            if (buttonCancel is not null)
            {
                notification.Buttons.Add(new AlertButtonConfig(AlertButtonType.Cancel, buttonCancel));
            }
            if (buttonOk is not null)
            {
                notification.Buttons.Add(new AlertButtonConfig(AlertButtonType.Confirm, buttonOk));
            }

            AlertButtonConfig alertButtonConfig = (await Notifier.AlertAsync(notification));

            // A dismissed alert, which returns null, asks for no retry.
            if (alertButtonConfig?.ButtonType == AlertButtonType.Confirm)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Revokes the session including the server session, removes listeners and reminders,
        /// deletes the database when a cached lookup exists, disposes the repo, resets app state
        /// and returns to the welcome page with login shown. Any exception is logged and skips the
        /// remaining steps, navigation included.
        /// </summary>
        public async Task Logout()
        {
            try
            {
                await RevokeSession(stopAnalytics: true, revokeSGSession: true);
                DocManager.RepoInstance.RemoveAllDocumentChangeListeners();

                ReminderManager.RemoveReminders();

                // Read after the revoke from the cached lookup, since a fresh read is not
                // requested.
                var token = await UserProfileService.GetUserLookup(useCached: true);
                if (token?.Id != null)
                {
                    DocManager.DeleteDatabaseFile();
                }

                Repo.Dispose();

                this.AppStateManager.ResetSession();

                //to not show legal page again
                IDMDefaults.SkipLegal = true;
                NavigationService.NavigateTo<WelcomePageViewModel>(
                    new Dictionary<string, string> { { "showLogin", "true" } },
                    true);
            }
            catch (Exception ex)
            {
                errorHandler.LogError(this, "Error logging user out", ex);
            }
        }

        /// <summary>
        /// This method remove the session form the openIDconnect.
        /// </summary>
        /// <returns></returns>
        private async Task<LogoutResult> Auth0SessionLogout()
        {
            var auth0Options = IoCRegistry.Locate<IConfigBuilder>().GetAppConfiguration().GetJson<ClientOptions>("appconfiguration-client-auth-options");
            var auth0CallbackUrl = auth0Options.AuthCallbackURL;
            var auth0ClientId = auth0Options.AuthClientId;
            // Example shape: authority + "/v2/logout?client_id=" + client id + "&returnTo=" +
            // callback URL.
            var endPoint = auth0Options.AuthorityURL + "/v2/logout?client_id=" + auth0ClientId + "&returnTo=" + auth0CallbackUrl;
            var providerOptions = new ProviderInformation
            {
                EndSessionEndpoint = endPoint,
                TokenEndpoint = endPoint,
                IssuerName = auth0Options.AuthorityURL,
                AuthorizeEndpoint = endPoint,
                KeySet = new JsonWebKeySet()
            };

            var options = new OidcClientOptions
            {
                Authority = auth0Options.AuthorityURL,
                ClientId = auth0Options.AuthClientId,
                Scope = "openid profile email offline_access",
                RedirectUri = auth0Options.AuthCallbackURL,
                PostLogoutRedirectUri = auth0Options.AuthCallbackURL,
                Browser = IoCRegistry.Locate<IBrowser>(),
                ProviderInformation = providerOptions
            };

            var client = new OidcClient(options);

            var logoutRequest = new LogoutRequest();
            return await client.LogoutAsync(logoutRequest);
        }


        /// <summary>
        /// No lookup id means nothing to expire, so false. A missing or anonymous cookie gives
        /// true; an expired one counts because GetCachedCookie returns null for it.
        /// </summary>
        public async Task<bool> IsSyncGatewayTokenExpired()
        {
            var lookupId = await GetUserLookupId();
            if (string.IsNullOrWhiteSpace(lookupId))
            {
                return false;
            }

            var sessionCookie = await GetCachedCookie(lookupId);

            if (sessionCookie == null || sessionCookie.IsAnonymous)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the five fields between the two cookie types; the argument must be non-null or
        /// the member access throws.
        /// </summary>
        public static SyncSessionCookie ConvertSessionCookie(LANBEREX.Common.Mobile.Core.Services.Auth.SyncSessionCookie sessionCookie)
        {
            return new SyncSessionCookie
            {
                CookieName = sessionCookie.CookieName,
                Expires = sessionCookie.Expires,
                IsAnonymous = sessionCookie.IsAnonymous,
                SessionId = sessionCookie.SessionId,
                UserLookupId = sessionCookie.UserLookupId,
            };
        }

        /// <summary>
        /// NewUser selects ShowSignUp and skips the already-logged-in shortcut; ExistingUser
        /// selects ShowLogin.
        /// </summary>
        public enum AuthUserType
        {
            NewUser,
            ExistingUser
        }
    }
}
